/*
 * Runs a sliding inventory panel on a Unity UI canvas. It creates item buttons under a content
 * container, keeps parallel lists of item and texture names, and animates the panel through
 * closed, transitioning and open with DOTween and an Animator. Opening and closing pass m_BagState
 * through Transing and switch the input manager's UI operation mode, so callers queue follow-up
 * work in completion callbacks or in coroutines that poll the state. Checks of an item against a
 * target combine a set of active target names, the current item name and a physics raycast
 * filtered by a stack of layer masks. Touch, joystick selection and toggle behaviour are handed on
 * to a TUIToggleItemManager found on the same GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Sound;
using System;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Expects children named "Bag" and "BagMask" (holding "BagContent") and a TUIToggleItemManager
    /// on the same GameObject; Awake looks all of these up.
    /// </summary>
    public class TUIBagManager : MonoBehaviour
    {
        #region MEMBER VARIABLE

        /// <summary>
        /// Parent of the content panel. Its RectMask2D is switched on only while the panel slides,
        /// and the tween's completion switches it off again.
        /// </summary>
        private GameObject m_BagMask;
        /// <summary>
        /// Holds the item buttons as children. Its child count sets each new button's vertical
        /// slot, and its anchored Y is -kCanvasHeight while hidden and 0 while shown.
        /// </summary>
        private GameObject m_BagContent;
        private GameObject m_Bag;

        /// <summary>
        /// Moves Close -&gt; Transing -&gt; Open and back again. OpenBag acts only from Close,
        /// while SetUIActive, ShakeBag and the add-item paths each branch on this value.
        /// </summary>
        private short m_BagState = TBagOpenState.Close;    // 背包界面状态

        /// <summary>
        /// Runs parallel to m_BagItemTextureNameList: entry i here matches entry i there, because
        /// both lists are always added to, removed from and cleared together.
        /// </summary>
        private List<string> m_BagItemNameList;
        private List<string> m_BagItemTextureNameList;
        private TUIToggleItemManager m_UIToggleItemManager;

        private const float kBagOpenDelay = 0.3f;
        /// <summary>
        /// Full length of the open sequence: the delay plus the slide, 0.3 + 0.533 = 0.833 seconds.
        /// It is used to wait before adding an item.
        /// </summary>
        private const float kBagOpenTotalTime = 0.833f;
        private const float kBagOpenTime = 0.533f;
        private const float kBagCloseTime = 0.533f;

        /// <summary>
        /// While false, OpenBag and _innerCloseBag return at once and leave state and callbacks
        /// untouched.
        /// </summary>
        private bool m_BagEnabled = true;
        public float bagOpenTime { get { return kBagOpenTime; } }

        /// <summary>
        /// An item can act on a target only while the current item name is in this set. Adding a
        /// name twice keeps one entry, so a single remove clears it.
        /// </summary>
        private readonly HashSet<string> activeTargetNames = new HashSet<string>();
        private string m_CurrentItemName;
        private float m_BagContentWidth;
        private GameObject m_ItemButtonPrefab;
        /// <summary>
        /// Cursor into the current second-interaction manager's bag objects. -1 means nothing is
        /// selected yet, so the first Next call asks for index 0.
        /// </summary>
        private int m_bagInteractIndex = -1;
        private bool m_IsLockBag = false;
        private bool m_IsShake = false;
        private bool m_IsItemMoving = false;

        // 存储物品名字与纹理的映射关系
        private readonly Dictionary<int, string> mapItemTextureName = new Dictionary<int, string>();

        /// <summary>
        /// The top entry is the active raycast mask. When the stack is empty, defaultRaycastMask is
        /// used instead.
        /// </summary>
        private readonly Stack<int> stackRaycastLayerMasks = new Stack<int>();
        /// <summary>
        /// All bits set until Awake replaces it with the mask that excludes the Ignore Raycast
        /// layer.
        /// </summary>
        private int defaultRaycastMask = -1;

        #endregion

        #region PROPERTY

        public GameObject bag { get { return m_Bag; } }

        public bool isShakeBag
        {
            get { return m_IsShake; }
            set { m_IsShake = value; }
        }

        public TUIToggleItemManager uiToggleItemManager
        {
            get { return m_UIToggleItemManager; }
        }

        public bool IsItemMoving
        {
            // True while a newly added button flies to its slot or while the toggle manager is
            // rearranging items.
            get { return m_IsItemMoving || m_UIToggleItemManager.IsItemArranging; }
        }

        /// <summary>
        /// The pushed mask stays active until a matching PopRaycastLayerMask call, so pushes and
        /// pops should be paired.
        /// </summary>
        public void PushRaycastLayerMask(int layerMask)
        {
            stackRaycastLayerMasks.Push(layerMask);
        }

        public int PopRaycastLayerMask()
        {
            // Popping an empty stack returns the default mask instead of throwing.
            if (stackRaycastLayerMasks.Count > 0)
            {
                return stackRaycastLayerMasks.Pop();
            }
            return defaultRaycastMask;
        }

        /// <summary>
        /// Passed as the layer mask to Physics.Raycast in IsTargetActive and
        /// TrySendItemTargetActive.
        /// </summary>
        public int raycastLayerMask
        {
            get
            {
                if (stackRaycastLayerMasks.Count > 0)
                {
                    return stackRaycastLayerMasks.Peek();
                }
                return defaultRaycastMask;
            }
        }

        public bool isJoystickMoving
        {
            get
            {
                return m_UIToggleItemManager.isJoystickMoving;
            }
        }

        /// <summary>
        /// Read fresh on every access, so it follows whatever manager TInteractManager holds right
        /// now and may be null.
        /// </summary>
        private TSecondInteractObjectManager currentSecondInteractObjectManager
        {
            get
            {
                return TInteractManager.instance.currentSecondInteractObjectManager;
            }
        }

        private bool m_CanOperateBag = true;
        public bool canOperateBag
        {
            get { return m_CanOperateBag; }
            set { m_CanOperateBag = value; }
        }

        [System.Obsolete("锁定背包接口将启动，统一使用新交互")]
        public bool isInactiveBag
        {
            get { return m_IsLockBag; }
            set { m_IsLockBag = value; }
        }

        public bool toggleBagEnabled
        {
            get
            {
                return m_BagEnabled;
            }
            set
            {
                m_BagEnabled = value;
            }
        }

        public string currentItemName
        {
            get { return m_CurrentItemName; }
            set { m_CurrentItemName = value; }
        }

        /// <summary>
        /// Logs an error when the content object is missing but still returns it, null included.
        /// </summary>
        public GameObject bagContent
        {
            get
            {
                if (m_BagContent == null)
                {
                    Debug.LogError("m_BagContent has not been add");
                }
                return m_BagContent;
            }
        }

        public int BagState { get { return m_BagState; } }

        #endregion

        #region DEBUG

        public void DebugActiveTargetNames()
        {
            Debug.Log("activeTargetNames:");
            foreach (var v in activeTargetNames)
            {
                Debug.Log(v);
            }
        }

        #endregion

        #region UNITY

        void Awake()
        {
            // transform.Find returns null for a missing child, and reading .gameObject from that
            // null throws, so the expected hierarchy must exist.
            m_BagMask = transform.Find("BagMask").gameObject;
            m_BagContent = m_BagMask.transform.Find("BagContent").gameObject;

            m_BagItemTextureNameList = new List<string>();
            m_BagItemNameList = new List<string>();

            m_Bag = transform.Find("Bag").gameObject;
            // Places the content below the canvas so it stays hidden until OpenBag slides it up to
            // Y 0.
            m_BagContent.GetComponent<RectTransform>().anchoredPosition
                = new Vector2(m_BagContent.GetComponent<RectTransform>().anchoredPosition.x, -TConstants.kCanvasHeight);

            m_UIToggleItemManager = gameObject.GetComponent<TUIToggleItemManager>();

            m_ItemButtonPrefab = Resources.Load("Common/UIToggleItem") as GameObject;

            // The content panel's width, reused as the height of each item slot in the vertical
            // layout.
            m_BagContentWidth = m_BagContent.GetComponent<RectTransform>().sizeDelta.x;

            // 如果背包是关闭状态，则对应的背包内容也不需要显示
            if (m_BagState == TBagOpenState.Close)
            {
                m_BagContent.GetComponent<RectTransform>().anchoredPosition
                    = new Vector2(m_BagContent.GetComponent<RectTransform>().anchoredPosition.x, -TConstants.kCanvasHeight);
            }
            else
            {
                m_BagContent.GetComponent<RectTransform>().anchoredPosition
                    = Vector2.zero;
            }

            mapItemTextureName.Clear();

            // Discards any masks pushed earlier, so the raycast mask falls back to the default.
            stackRaycastLayerMasks.Clear();
            // 获得默认射线过滤层
            defaultRaycastMask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));
        }

        void Start()
        {
            // Re-runs InitBag whenever the input controller changes, so the bag button always
            // matches the current input type.
            TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_InputControllerChanged, OnInputControllerChanged);

            InitBag();
        }
        #endregion

        /// <summary>
        /// With keyboard or touch, the bag button is enabled and its click handlers are replaced by
        /// one ToggleBag listener; clearing first stops repeated calls from stacking listeners.
        /// With a joystick the button is cleared and disabled.
        /// </summary>
        void InitBag()
        {
            if (TInputManager.instance.inputType != TInputManager.InputType.Joystick)
            {
                // 键盘和触屏
                Debug.Log("InitBag Keyboard");
                Button button = m_Bag.GetComponentInChildren<Button>();
                if (button != null)
                {
                    button.enabled = true;
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(ToggleBag);
                }
            }
            else
            {
                // 手柄
                Debug.Log("InitBag Joystick");
                Button button = m_Bag.GetComponentInChildren<Button>();
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                    button.enabled = false;
                }
            }
        }

        void OnInputControllerChanged(TGameObjEvent param)
        {
            // Events of any other type are ignored.
            var evt = param as InputControllerChangedEvent;
            if (evt == null)
            {
                return;
            }
            // 手柄 或者 键盘触屏切换背包状态
            InitBag();
        }

        #region BAG_ACTION

        /// <summary>
        /// 清除物品按钮
        /// </summary>
        public void ClearItemButtons()
        {
            // Empties the texture map, both name lists and the toggle items. After this,
            // OpenBagAndAddItemButton(itemName, position) returns false for every name until that
            // name is added again.
            mapItemTextureName.Clear();

            ClearItemNameAndTextureName();
            m_UIToggleItemManager.ClearUIToggleItem();
        }

        /// <summary>
        /// 增加物品按钮
        /// </summary>
        public void AddItemButton(string itemName, string textureName)
        {
            // A child already named itemName logs an error and nothing is added; a null or empty
            // name is rejected by the next check.
            if (!string.IsNullOrEmpty(itemName))
            {
                if (m_BagContent.transform.Find(itemName) != null)
                {
                    Debug.LogError(itemName + "已经存在");
                    return;
                }
            }
            if (string.IsNullOrEmpty(itemName))
            {
                Debug.LogError("itemName 不能为空");
                return;
            }

            // Remembers the texture so the item can later be re-added by name alone.
            int key = itemName.GetHashCode();
            if (!mapItemTextureName.ContainsKey(key))
            {
                mapItemTextureName.Add(key, textureName);
            }

            // Loads "UI/<texture>" plus its "_h" and "_s" variants; a missing highlight sprite
            // falls back to the selection sprite below.
            Sprite normalSprite = GetSpriteWithName(textureName);
            Sprite highlightSprite = GetSpriteWithName(textureName + "_h");
            Sprite selectionSprite = GetSpriteWithName(textureName + "_s");
            // The count is read before Instantiate, so the first button sits at Y 0. With spacing
            // s and width w, a third button (two children already present) lands at Y = 2 * (s +
            // w).
            float itemOriginY = (TConstants.kItemSpacingY + m_BagContentWidth) * m_BagContent.transform.childCount;

            int itemOriginX = 0;

            Vector2 itemOriginAnchoredPosition = new Vector2((float)(itemOriginX), itemOriginY);

            // Parenting the button under the content raises childCount, which moves the next add
            // one slot further.
            GameObject item = GameObject.Instantiate(m_ItemButtonPrefab, m_BagContent.GetComponent<RectTransform>());
            item.name = itemName;

            AddItemNameAndTextureName(itemName, textureName);

            // The prefab must have children named Normal, Highlight and Selection, each with an
            // Image.
            Image normalImage = item.transform.Find("Normal").gameObject.GetComponent<Image>();
            Image highlightImage = item.transform.Find("Highlight").gameObject.GetComponent<Image>();
            Image selectionImage = item.transform.Find("Selection").gameObject.GetComponent<Image>();
            normalImage.sprite = normalSprite;
            highlightImage.sprite = highlightSprite != null ? highlightSprite : selectionSprite;
            selectionImage.sprite = selectionSprite;

            TUIToggleItem toggleItem = item.GetComponent<TUIToggleItem>();
            // The slot position is stored on the toggle item, and the button is placed there
            // directly with no animation.
            toggleItem.itemOriginAnchoredPosition = itemOriginAnchoredPosition;

            m_UIToggleItemManager.AddUIToggleItem(toggleItem);
            item.GetComponent<RectTransform>().anchoredPosition = itemOriginAnchoredPosition;
        }

        /// <summary>
        /// 增加物品按钮，物品按钮显示在世界坐标位置 positionOfWorld 处
        /// </summary>
        private void AddItemButton(string itemName, string textureName, Vector3 positionOfWorld)
        {
            // A null name returns silently, without the error log the public overload writes.
            if (itemName == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(itemName))
            {
                if (m_BagContent.transform.Find(itemName) != null)
                {
                    Debug.LogError(itemName + "已经存在");
                    return;
                }
            }


            // Records the texture like the public overload, so OpenBagAndAddItemButton(itemName,
            // position) can find it later.
            int key = itemName.GetHashCode();
            if (!mapItemTextureName.ContainsKey(key))
            {
                mapItemTextureName.Add(key, textureName);
            }

            Sprite normalSprite = GetSpriteWithName(textureName);
            Sprite highlightSprite = GetSpriteWithName(textureName + "_h");
            Sprite selectionSprite = GetSpriteWithName(textureName + "_s");

            // Projects the world point to screen space with the main camera, then into the content
            // panel's local space, so the button first appears over the object in the scene.
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(positionOfWorld);
            Vector2 anchoredPosition;
            ScreenPointToLocalPointInRectangle(m_BagContent.GetComponent<RectTransform>(), screenPosition, TUIManager.instance.uiCamera, out anchoredPosition);

            // Same slot formula as the public overload: slot index times (spacing + content
            // width), read before the new child exists.
            float itemOriginY = (TConstants.kItemSpacingY + m_BagContentWidth) * m_BagContent.transform.childCount;

            int itemOriginX = 0;
            Vector2 itemOriginAnchoredPosition = new Vector2((float)(itemOriginX), itemOriginY);

            GameObject item = GameObject.Instantiate(m_ItemButtonPrefab, m_BagContent.GetComponent<RectTransform>());
            // Starting position only; the tween at the end moves the button from here to its slot.
            item.GetComponent<RectTransform>().localPosition = new Vector3(anchoredPosition.x, anchoredPosition.y, 0);
            item.name = itemName;

            AddItemNameAndTextureName(itemName, textureName);

            Image normalImage = item.transform.Find("Normal").gameObject.GetComponent<Image>();
            Image highlightImage = item.transform.Find("Highlight").gameObject.GetComponent<Image>();
            Image selectionImage = item.transform.Find("Selection").gameObject.GetComponent<Image>();
            normalImage.sprite = normalSprite;
            // Unlike the public overload, a missing highlight sprite is not replaced by the
            // selection sprite.
            highlightImage.sprite = highlightSprite;
            selectionImage.sprite = selectionSprite;

            TUIToggleItem toggleItem = item.GetComponent<TUIToggleItem>();
            toggleItem.itemOriginAnchoredPosition = itemOriginAnchoredPosition;
            m_UIToggleItemManager.AddUIToggleItem(toggleItem);

            // Set before the tween and cleared in its OnComplete, so IsItemMoving reads true for
            // the whole flight.
            m_IsItemMoving = true;

            toggleItem.RefreshItem();

            // The flight takes addItemDuraction seconds and ends at the same slot position stored
            // on the toggle item.
            item.GetComponent<RectTransform>().DOAnchorPos(itemOriginAnchoredPosition, addItemDuraction).
                OnComplete(delegate { m_IsItemMoving = false; });
        }

        /// <summary>
        /// Flight time in seconds for a new button. As a public field it is serialized and can be
        /// set in the Inspector.
        /// </summary>
        public float addItemDuraction = 1.2f;

        /// <summary>
        /// Resources.Load returns null when no sprite exists at the path; callers assign that null
        /// straight to the Image.
        /// </summary>
        static Sprite GetSpriteWithName(string aname)
        {
            Sprite sprite = Resources.Load<Sprite>("UI/" + aname);
            return sprite;
        }

        /// <summary>
        /// Overlay canvases map screen points without a camera, so null is passed; other render
        /// modes need the UI camera.
        /// </summary>
        static void ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            if (TUIManager.instance.canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint);
            }
            else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out localPoint);
            }
        }

        /// <summary>
        /// Returns null when both "UI/&lt;name&gt;" and "UI/&lt;name&gt;_s" load as sprites;
        /// otherwise it returns a message for the first missing path. The "_h" variant is not
        /// checked.
        /// </summary>
        public static string CheckSpriteName(string name)
        {
            string str1 = "UI/" + name;
            string str2 = "UI/" + name + "_s";
            Sprite sprite1 = Resources.Load<Sprite>(str1);
            Sprite sprite2 = Resources.Load<Sprite>(str2);
            if (sprite1 == null)
            {
                return str1 + "图片不存在或格式不正确";
            }
            if (sprite2 == null)
            {
                return str2 + "高亮的图片不存在或格式不正确";
            }
            return null;
        }

        /// <summary>
        /// 开关背包
        /// </summary>
        public void ToggleBag()
        {
            // Picks between two TInteractManager actions by UI operation mode, which becomes true
            // when the open sequence finishes and false when a close finishes.
            if (!TInputManager.instance.uiOperateMode)
            {
                TInteractManager.instance.BackpackAction();
            }
            else
            {
                TInteractManager.instance.UIBackpackAction();
            }
        }

        /// <summary>
        /// 设置是否显示 Bag
        /// </summary>
        /// <param name="b"> isActive </param>
        public void SetUIActive(bool b)
        {
            // When closed, the bag's rotation is reset and it is shown or hidden at once.
            if (m_BagState == TBagOpenState.Close)
            {
                var rectTransform = m_Bag.GetComponent<RectTransform>();
                rectTransform.rotation = Quaternion.identity;
                m_Bag.SetActive(b);
            }
            else if (m_BagState == TBagOpenState.Transing)
            {
                // Mid-transition, a coroutine waits for the state to settle and then calls this
                // method again.
                StartCoroutine(SetUIActiveAfterTrans(b));
            }
            else
            {
                // When open, m_BagEnabled is forced true so _innerCloseBag does not return early.
                // The close callback restores the saved value, then resets rotation and sets
                // visibility.
                var old_bagEnabled = m_BagEnabled;
                m_BagEnabled = true;
                _innerCloseBag(delegate
                {
                    m_BagEnabled = old_bagEnabled;
                    var rectTransform = m_Bag.GetComponent<RectTransform>();
                    rectTransform.rotation = Quaternion.identity;
                    m_Bag.SetActive(b);
                });
            }
        }

        /// <summary>
        /// Polls once per frame; the repeated SetUIActive call then sees Close or Open and takes
        /// that branch.
        /// </summary>
        private IEnumerator SetUIActiveAfterTrans(bool b)
        {
            while (m_BagState == TBagOpenState.Transing)
            {
                yield return null;
            }
            SetUIActive(b);
        }

        public bool GetUIActive()
        {
            // activeSelf reflects only the Bag object's own flag, not whether its parents are
            // active.
            return m_Bag.activeSelf;
        }

        /// <summary>
        /// 增加物品名称以及纹理名称
        /// </summary>
        public void AddItemNameAndTextureName(string aname, string textureName)
        {
            // Both lists always grow together, which keeps their indices aligned.
            m_BagItemNameList.Add(aname);
            m_BagItemTextureNameList.Add(textureName);
        }

        /// <summary>
        /// 移除物品名称以及纹理名称
        /// </summary>
        public void RemoveItemNameAndTextureName(int index)
        {
            // Removes the same index from both lists; an index outside the list makes RemoveAt
            // throw.
            m_BagItemNameList.RemoveAt(index);
            m_BagItemTextureNameList.RemoveAt(index);
        }

        public int ItemCount()
        {
            // Reports 0 instead of either count when the two lists have drifted to different
            // lengths.
            if (m_BagItemTextureNameList.Count != m_BagItemNameList.Count)
            {
                return 0;
            }
            return m_BagItemNameList.Count;
        }

        public bool TryGetItemNameAndTextureName(int index, out string itemName, out string textureName)
        {
            // Below the texture list count, the index yields both names and true; otherwise both
            // outputs are null and the result is false.
            if (index < m_BagItemTextureNameList.Count)
            {
                itemName = m_BagItemNameList[index];
                textureName = m_BagItemTextureNameList[index];
                return true;
            }
            else
            {
                itemName = null;
                textureName = null;
                return false;
            }
        }

        void ClearItemNameAndTextureName()
        {
            m_BagItemNameList.Clear();
            m_BagItemTextureNameList.Clear();
        }

        #endregion

        #region PUBLIC_ACTION
        /// <summary>
        /// 关闭背包
        /// </summary>
        public void _innerCloseBag(UnityAction callback = null)
        {
            // A disabled bag ignores the close request, and the callback is not run.
            if (!m_BagEnabled)
            {
                return;
            }

            // Masking during the slide clips buttons that pass outside the panel.
            m_BagMask.GetComponent<RectMask2D>().enabled = true;

            if (TSoundRelationship.instance != null)
            {
                TSoundRelationship.instance.PlayForKey("closebag");
            }
            else
            {
                Debug.LogError("TSoundRelationship.instance is null, create from Tool->Sound->Add");
            }

            // Set before the tween starts, so OpenBag and SetUIActive see the bag as busy until
            // the slide ends.
            m_BagState = TBagOpenState.Transing;
            m_Bag.GetComponent<Animator>().Play("bag_close");
            // Slides the content down to -kCanvasHeight over kBagCloseTime. Completion sets Close,
            // turns UI mode off and runs the callback; m_IsShake is cleared only when a callback
            // is given.
            m_BagContent.GetComponent<RectTransform>().DOAnchorPosY(-TConstants.kCanvasHeight, kBagCloseTime).OnComplete(
            delegate
            {
                m_BagMask.GetComponent<RectMask2D>().enabled = false;
                m_BagState = TBagOpenState.Close;
                TPrefabSingleton<TInputManager>.instance.uiOperateMode = false;
                if (callback != null)
                {
                    m_IsShake = false;
                    callback();
                }
            });

            // Runs right away, not when the slide finishes.
            m_UIToggleItemManager.RestoreStatus();
        }

        /// <summary>
        /// Waits out any transition. An open bag is closed first and the shake plays in the close
        /// callback, after _innerCloseBag has cleared m_IsShake, so the flag ends true. A closed
        /// bag shakes at once.
        /// </summary>
        IEnumerator CloseBagForShake()
        {
            while (m_BagState == TBagOpenState.Transing)
            {
                yield return null;
            }
            if (m_BagState == TBagOpenState.Open)
            {
                _innerCloseBag(delegate
                {
                    m_IsShake = true;
                    m_Bag.GetComponent<Animator>().Play("bag_shake");
                });
            }
            else
            {
                m_IsShake = true;
                m_Bag.GetComponent<Animator>().Play("bag_shake");
            }
        }

        /// <summary>
        /// True when any active second-interaction object has an InteractHintController whose hint
        /// type is Bag or Exchange. It is false with no manager, no object list or no match.
        /// </summary>
        public bool ShouldShakeBag()
        {
            TSecondInteractObjectManager secondInteractObjectManager = TInteractManager.instance.currentSecondInteractObjectManager;
            if (secondInteractObjectManager != null && secondInteractObjectManager.secondInteractObjects != null)
            {
                for (int i = 0; i < secondInteractObjectManager.secondInteractObjects.Count; i++)
                {
                    TSecondInteractObject secondInteractObject = secondInteractObjectManager.secondInteractObjects[i];
                    if (secondInteractObject.isActive && secondInteractObject.GetComponent<InteractHintController>() != null)
                    {
                        if (secondInteractObject.GetComponent<InteractHintController>().hintType == InteractHintType.Bag
                        || secondInteractObject.GetComponent<InteractHintController>().hintType == InteractHintType.Exchange)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Changes the animation only when the request differs from the current layer-0 clip.
        /// Starting a shake closes a bag that is not closed first; stopping a shake plays bag_idle
        /// and clears the flag.
        /// </summary>
        public void ShakeBag(bool aisShake)
        {
            string clipName = m_Bag.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;
            if (aisShake && !clipName.Equals("bag_shake"))
            {
                if (m_BagState != TBagOpenState.Close)
                {
                    StartCoroutine(CloseBagForShake());
                }
                else
                {
                    m_IsShake = true;
                    m_Bag.GetComponent<Animator>().Play("bag_shake");
                }
            }
            else if (!aisShake && clipName.Equals("bag_shake"))
            {
                m_IsShake = false;
                m_Bag.GetComponent<Animator>().Play("bag_idle");
            }
        }

        /// <summary>
        /// Acts only from Close. Calls made while transitioning or already open are ignored, and
        /// their callback never runs.
        /// </summary>
        public void OpenBag(UnityAction openBagComplete = null)
        {
            if (!m_BagEnabled)
            {
                return;
            }

            if (m_BagState == TBagOpenState.Close)
            {
                if (TSoundRelationship.instance != null)
                {
                    TSoundRelationship.instance.PlayForKey("openbag");
                }
                else
                {
                    Debug.LogError("TSoundRelationship.instance is null, create from Tool->Sound->Add");
                }

                m_BagMask.GetComponent<RectMask2D>().enabled = true;
                m_BagState = TBagOpenState.Transing;
                m_Bag.GetComponent<Animator>().Play("bag_open");

                // Input control is switched off for the sequence and then restored to the value
                // saved here, not simply switched back on.
                var tempEnableInputController = TPrefabSingleton<TInputManager>.instance.enableInputController;
                TPrefabSingleton<TInputManager>.instance.enableInputController = false;

                // Timeline: wait 0.3 s, slide to Y 0 over 0.533 s, then at 0.833 s remove the
                // mask, set Open, turn UI mode on, restore input and run the callback.
                var mySequence = DOTween.Sequence();
                mySequence.AppendInterval(kBagOpenDelay);
                var tweener = m_BagContent.GetComponent<RectTransform>().DOAnchorPosY(0, kBagOpenTime);
                mySequence.Append(tweener);
                mySequence.AppendCallback(delegate
                {
                    m_BagMask.GetComponent<RectMask2D>().enabled = false;
                    m_BagState = TBagOpenState.Open;
                    TPrefabSingleton<TInputManager>.instance.uiOperateMode = true;
                    TPrefabSingleton<TInputManager>.instance.enableInputController = tempEnableInputController;
                    if (openBagComplete != null)
                    {
                        openBagComplete();
                    }
                });
            }
        }

        /// <summary>
        /// Instance version of the static helper above, fixed to the content panel's RectTransform.
        /// </summary>
        public void ScreenPointToLocalPointInRectangle(Vector2 screenPoint, out Vector2 localPoint)
        {
            if (TUIManager.instance.canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_BagContent.GetComponent<RectTransform>(), screenPoint, TUIManager.instance.uiCamera, out localPoint);
            }
            else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_BagContent.GetComponent<RectTransform>(), screenPoint, null, out localPoint);
            }
        }

        /// <summary>
        /// 增加一个物品按钮，物品按钮显示在世界坐标位置 positionOfWorld 处
        /// </summary>
        public void OpenBagAndAddItemButton(string itemName, string textureName, Vector3 positionOfWorld)
        {
            // Open adds the button now; Close opens the bag and adds it in the open callback;
            // Transing logs an error and adds nothing. SetToggleOn always follows an add.
            if (m_BagState == TBagOpenState.Open)
            {
                AddItemButton(itemName, textureName, positionOfWorld);
                m_UIToggleItemManager.SetToggleOn();
            }
            else if (m_BagState == TBagOpenState.Close)
            {
                OpenBag(delegate
                {
                    AddItemButton(itemName, textureName, positionOfWorld);
                    m_UIToggleItemManager.SetToggleOn();
                });
            }
            else
            {
                Debug.LogError("如果背包正在打开中，则等待打开完成后再添加");
            }
        }

        IEnumerator AddItemButtonWithDelay(string itemName, string textureName, Vector3 positionOfWorld)
        {
            // Waits kBagOpenTotalTime, the length of one full open sequence, before checking the
            // state.
            yield return new WaitForSeconds(kBagOpenTotalTime);
            if (m_BagState == TBagOpenState.Open)
            {
                AddItemButton(itemName, textureName, positionOfWorld);
                m_UIToggleItemManager.SetToggleOn();
            }
            else if (m_BagState == TBagOpenState.Close)
            {
                OpenBag(delegate
                {
                    AddItemButton(itemName, textureName, positionOfWorld);
                    m_UIToggleItemManager.SetToggleOn();
                });
            }
            else
            {
                Debug.LogError("背包处于未知状态:" + m_BagState);
            }
        }

        /// <summary>
        /// 通过物品名打开背包物品图标,仅作为背包交互的强制添加
        /// </summary>
        public bool OpenBagAndAddItemButton(string itemName, Vector3 positionOfWorld)
        {
            // Only names recorded by an earlier AddItemButton have a texture here, and
            // ClearItemButtons empties the map; an unknown name returns false without opening the
            // bag.
            int key = itemName.GetHashCode();
            string textureName;
            if (!mapItemTextureName.TryGetValue(key, out textureName))
            {
                // 物品字典中没有相关物品
                return false;
            }

            OpenBagAndAddItemButton(itemName, textureName, positionOfWorld);

            return true;
        }

        /// <summary>
        /// 增加 activeTargetName, 当物品可以使用时，显示可执行操作
        /// </summary>
        public void AddActiveTargetName(string aname, bool isRefreshBag = true)
        {
            // With isRefreshBag true, the toggle items refresh at once so they reflect the new
            // usable state.
            activeTargetNames.Add(aname);
            if(isRefreshBag)
                SetToggleOn();
        }

        /// <summary>
        ///  移除 activeTargetName，当改物品不能使用时，隐藏可执行操作
        ///  场景：可被执行的交互对象关闭，
        /// </summary>
        public void RemoveActiveTargetName(string aname, bool isRefreshBag = true)
        {
            activeTargetNames.Remove(aname);
            if (isRefreshBag)
                SetToggleOn();
        }

        /// <summary>
        /// 是否包含 activeTargetName
        /// </summary>
        public bool ContainActiveTargetName(string activeTargetName)
        {
            bool b = activeTargetNames.Contains(activeTargetName);
            return b;
        }

        /// <summary>
        /// 检查物品是否可以交互
        /// </summary>
        public bool CheckItemTarget(TUIItemTarget target)
        {
            // All three must hold: the target exists, the current item name is active, and the
            // target accepts that item.
            if (target != null && activeTargetNames.Contains(m_CurrentItemName) && target.CheckTarget(m_CurrentItemName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查是否可交互
        /// </summary>
        public bool IsTargetActive(Vector3 position)
        {
            // position is read as a screen point despite being a Vector3.
            Ray tRay = Camera.main.ScreenPointToRay(position);

            RaycastHit tRaycastHit;

            // Hits only layers in the current raycastLayerMask within the input manager's maximum
            // distance. The collider's TGameObjectProxy points at the real object that carries
            // TUIItemTarget.
            if (Physics.Raycast(tRay, out tRaycastHit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, raycastLayerMask))
            {
                var gameObjectProxy = tRaycastHit.collider.gameObject.GetComponent<TGameObjectProxy>();
                if (gameObjectProxy != null)
                {
                    TUIItemTarget target = gameObjectProxy.gameObjectReal.GetComponent<TUIItemTarget>();

                    if (target != null && activeTargetNames.Contains(m_CurrentItemName) && target.CheckTarget(m_CurrentItemName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 检查发送 ItemToTargetEvent
        /// </summary>
        [Obsolete]
        public bool TrySendItemTargetActive(Vector3 screenPosition, out TUIItemTarget target, out GameObject colliderGameObject, out string stateName)
        {
            Ray tRay = Camera.main.ScreenPointToRay(screenPosition);

            RaycastHit tRaycastHit;

            if (Physics.Raycast(tRay, out tRaycastHit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, raycastLayerMask))
            {
                var gameObjectProxy = tRaycastHit.collider.gameObject.GetComponent<TGameObjectProxy>();
                if (gameObjectProxy != null)
                {
                    // Assigned before the checks but reset to null on every failing path below.
                    colliderGameObject = gameObjectProxy.gameObject;

                    target = gameObjectProxy.gameObjectReal.GetComponent<TUIItemTarget>();

                    if (target != null)
                    {
                        PlayMakerFSM playMakerFSM = target.playMakerFSM;
                        if (playMakerFSM != null)
                        {
                            // An index of -1 means the target does not list the current item, so
                            // the check fails.
                            int stateIndex = target.TargetNameIndexOf(m_CurrentItemName);
                            if (activeTargetNames.Contains(m_CurrentItemName) && stateIndex > -1)
                            {
                                stateName = target.stateNameAt(stateIndex);
                                // A target with no state name for this item falls back to the
                                // common item-to-target event name.
                                if (string.IsNullOrEmpty(stateName))
                                {
                                    stateName = TConstants.kFSMEventItemToTarget;
                                }
                                return true;
                            }
                        }
                    }
                }
            }

            colliderGameObject = null;
            target = null;
            stateName = null;
            return false;
        }

        /// <summary>
        /// 检查发送 ItemToTargetEvent
        /// </summary>
        [Obsolete]
        public bool TrySendItemTargetActive(GameObject targetGameObject, out TUIItemTarget target, out string stateName)
        {
            // Same item-and-state check, starting from a given object instead of a raycast.
            target = targetGameObject.GetComponent<TUIItemTarget>();

            if (target != null)
            {
                PlayMakerFSM playMakerFSM = target.playMakerFSM;
                if (playMakerFSM != null)
                {
                    int stateIndex = target.TargetNameIndexOf(m_CurrentItemName);
                    if (activeTargetNames.Contains(m_CurrentItemName) && stateIndex > -1)
                    {
                        stateName = target.stateNameAt(stateIndex);
                        if (string.IsNullOrEmpty(stateName))
                        {
                            stateName = TConstants.kFSMEventItemToTarget;
                        }
                        return true;
                    }
                }
            }


            target = null;
            stateName = null;
            return false;
        }

        /// <summary>
        /// 检查发送 ItemToTargetEvent
        /// </summary>
        public bool TrySendItemTargetActive(TUIItemTarget target, out string stateName)
        {
            // A null target, a target without an FSM, an inactive current item or an item the
            // target does not list all give false with a null state name.
            if(target != null)
            { 
                PlayMakerFSM playMakerFSM = target.playMakerFSM;
                if (playMakerFSM != null)
                {
                    int stateIndex = target.TargetNameIndexOf(m_CurrentItemName);
                    if (activeTargetNames.Contains(m_CurrentItemName) && stateIndex > -1)
                    {
                        stateName = target.stateNameAt(stateIndex);
                        if (string.IsNullOrEmpty(stateName))
                        {
                            stateName = TConstants.kFSMEventItemToTarget;
                        }
                        return true;
                    }
                }
            }


            stateName = null;
            return false;
        }

        /// <summary>
        /// 响应 TouchAction
        /// </summary>
        public void TouchAction(TouchEvent touchEvent)
        {
            // Touch input goes straight to the toggle item manager, which owns selection and
            // dragging of the buttons.
            m_UIToggleItemManager.TouchAction(touchEvent);
        }

        /// <summary>
        /// 手柄选择背包物品
        /// </summary>
        public void SelectItemByJoystick(float vertical)
        {
            m_UIToggleItemManager.SelectItemByJoystick(vertical);
        }

        /// <summary>
        /// 设置UIToggleItem到开启状态
        /// </summary>
        public void SetToggleOn()
        {
            m_UIToggleItemManager.SetToggleOn();
        }

        public void SecondReturnAction()
        {
            m_UIToggleItemManager.SecondReturnAction();
        }

        /// <summary>
        /// 二次交互背包操作
        /// </summary>
        public void SecondInteractAction()
        {
            m_UIToggleItemManager.SecondInteractAction();
        }

        /// <summary>
        /// 更新当前选择的交互对象
        /// </summary>
        public void UpdateCurrentSelectedInteractObject(GameObject currentBagObjectGame, bool isStartPoint)
        {
            m_UIToggleItemManager.UpdateCurrentSelectedInteractObject(currentBagObjectGame, isStartPoint);
        }

        /// <summary>
        /// 响应二次交互关闭操作
        /// </summary>
        public void CloseBagAction()
        {
            // Passed on only when the bag is fully open; closed or transitioning bags ignore it.
            if (m_BagState == TBagOpenState.Open)
            {
                m_UIToggleItemManager.CloseBagAction();
            }
        }

        public GameObject PreviousBagInteractGameObject()
        {
            Debug.Log("PreviousBagInteractGameObject:" + m_bagInteractIndex);

            // Tries the slot before the cursor and moves the cursor only when that slot holds an
            // object. Example: at cursor 0, index -1 returns nothing, so the cursor stays 0 and
            // object 0 is returned again.
            GameObject result = GetBagInteractGameObject(m_bagInteractIndex - 1);
            if (result != null)
            {
                m_bagInteractIndex -= 1;
                return result;
            }

            // With nothing selected yet (cursor -1) and no earlier object, null is returned.
            if (m_bagInteractIndex != -1)
            {
                return GetBagInteractGameObject(m_bagInteractIndex);
            }

            return null;
        }

        GameObject GetBagInteractGameObject(int index)
        {
            // Null while no second-interaction manager is active, which makes both Next and
            // Previous leave the cursor where it is.
            if (currentSecondInteractObjectManager != null)
            {
                return currentSecondInteractObjectManager.GetBagInteractGameObject(index);
            }

            return null;
        }

        public GameObject NextBagInteractGameObject()
        {
            Debug.Log("NextBagInteractGameObject:" + m_bagInteractIndex);

            // From -1 the first call asks for index 0 and sets the cursor to 0 on success. At the
            // last object the same object is returned again.
            GameObject result = GetBagInteractGameObject(m_bagInteractIndex + 1);
            if (result != null)
            {
                m_bagInteractIndex += 1;
                return result;
            }

            if (m_bagInteractIndex != -1)
            {
                return GetBagInteractGameObject(m_bagInteractIndex);
            }

            return null;
        }
        #endregion
    }
}
