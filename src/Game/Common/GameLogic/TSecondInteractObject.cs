/*
 * Keeps a pair of floating canvas panels, a hint panel and an icon panel, over one scene object,
 * and switches which of the object's two hint controllers is showing. Awake caches the two
 * required controllers and makes sure a shared "Canvas/HintAndInteractHints" container exists.
 * Start instantiates both panels under that container and hides them. Each frame, Update projects
 * the object's world position, and the anchor of whichever hint is visible, into canvas-local
 * coordinates. The selection methods move showHint between the UI hint and the interact hint;
 * unless input is a joystick, they also hand the relevant hint object to the panels' data
 * components and show the panels, while Close and Hide turn everything off.
 */
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.Common.GameLogic
{

    /// <summary>
    /// 可交互物体，用于管理凸起的物品 
    /// PS: TSecondInteractObjectManager管理值
    /// </summary>
    [RequireComponent(typeof(UIHintController), typeof(InteractHintController))]
    public class TSecondInteractObject : MonoBehaviour
    {
        /// <summary>
        /// UI提示
        /// </summary>
        private UIHintController m_UIHintController;

        /// <summary>
        /// Returns the UIHintController cached in Awake, so it is null if read before Awake has
        /// run.
        /// </summary>
        public UIHintController hintController
        {
            get
            {
                return m_UIHintController;
            }
        }
        
        /// <summary>
        /// 交互提示
        /// </summary>
        private InteractHintController m_InteractHintController;

        public InteractHintController interactHintController
        {
            get
            {
                return m_InteractHintController;
            }
        }

        /// <summary>
        /// 交互面板
        /// </summary>
        private GameObject m_HintAndInteractHintGameObject;

        /// <summary>
        /// 交互面板旋转
        /// </summary>
        private GameObject m_HintAndInteractHintIconGameObject;

        /// <summary>
        /// 交互面板数据
        /// </summary>
        private UIHintAndInteractHintData m_UIHintAndInteractHintData;

        /// <summary>
        /// 交互面板图标数据
        /// </summary>
        private UIHintAndInteractHintIconData m_UIHintAndInteractHintIconData;


        /// <summary>
        /// 交互面板Rect
        /// </summary>
        private RectTransform m_HintAndInteractHintRectTransform;

        /// <summary>
        /// 交互面板图标Rect
        /// </summary>
        private RectTransform m_HintAndInteractHintIconRectTransform;

        /// <summary>
        /// 画布Rect
        /// </summary>
        private RectTransform m_CanvasRect;

        /// <summary>
        /// Passed to UIHintController.SetCommon by Unselected and BagUnselected; UIHintController
        /// applies them as the hint offset only while its common flag is set, so with the defaults
        /// a common hint sits 100 units above its anchor.
        /// </summary>
        public float CommonOffsetY = 100;
        public float CommonOffsetX = 0;

        private void Awake()
        {
            m_UIHintController = GetComponent<UIHintController>();
            m_InteractHintController = GetComponent<InteractHintController>();
            // The scene needs a root object named Canvas, because a newly created container is
            // parented under it.
            GameObject canvasGame = GameObject.Find("Canvas");

            GameObject hintAndInteractHintsRootGame = GameObject.Find("Canvas/HintAndInteractHints");
            // Only the first object to wake creates the shared container; later objects find it by
            // path, so every object's panels end up under one parent.
            if (hintAndInteractHintsRootGame == null)
            {
                GameObject hintAndInteractHintPrefab = Resources.Load("Common/HintAndInteractHints") as GameObject;
                GameObject hintAndInteractHintObj =  Object.Instantiate(hintAndInteractHintPrefab, canvasGame.transform);
                // Instantiate appends "(Clone)" to the name, so the rename is what lets the path
                // lookups here and in Start find the container.
                hintAndInteractHintObj.name = "HintAndInteractHints";
            }
        }

        /// <summary>
        /// Start runs after this object's Awake, so the container looked up by path has been
        /// created by now, either by this object or by an earlier one.
        /// </summary>
        private void Start()
        { 
            GameObject hintAndInteractHintPrefab = Resources.Load("Common/UIHintAndInteractHint") as GameObject;
            GameObject hintAndInteractHintIconPrefab = Resources.Load("Common/UIHintAndInteractHintIcon") as GameObject;
            GameObject hintAndInteractHintsGame = GameObject.Find("Canvas/HintAndInteractHints");
            m_HintAndInteractHintGameObject = Object.Instantiate(hintAndInteractHintPrefab, hintAndInteractHintsGame.transform);
            m_HintAndInteractHintIconGameObject = Object.Instantiate(hintAndInteractHintIconPrefab, hintAndInteractHintsGame.transform);
            m_HintAndInteractHintRectTransform = m_HintAndInteractHintGameObject.GetComponent<RectTransform>();
            m_HintAndInteractHintIconRectTransform = m_HintAndInteractHintIconGameObject.GetComponent<RectTransform>();
            m_UIHintAndInteractHintData = m_HintAndInteractHintGameObject.GetComponent<UIHintAndInteractHintData>();
            m_UIHintAndInteractHintIconData = m_HintAndInteractHintIconGameObject.GetComponent<UIHintAndInteractHintIconData>();

            // Both panels start hidden; only the selection methods show them, and only when input
            // is not a joystick.
            m_HintAndInteractHintGameObject.SetActive(false);
            m_HintAndInteractHintIconGameObject.SetActive(false);

            // The canvas rect is the reference space for every screen-to-local conversion in
            // Update.
            m_CanvasRect = TUIManager.GetInstance().canvas.GetComponent<RectTransform>();
        }

        /// <summary>
        /// 清理数据
        /// </summary>
        public void Clear()
        {
            // The manager's activate calls this on every entry before it re-selects anything,
            // resetting both panels' data components.
            m_UIHintAndInteractHintData.Clear();
            m_UIHintAndInteractHintIconData.Clear();
        }

        private void Update()
        {
            // A missing camera logs an error on every frame and skips all positioning until a
            // camera is assigned.
            if (TUIManager.instance.mainCamera == null)
            {
                Debug.LogError("Camera.main is null");
                return;
            }
            // 纵横比凸起的位置
            Vector2 pos = TUIManager.instance.mainCamera.WorldToScreenPoint(transform.position);
            // The world position is projected to screen pixels, converted to a point local to
            // m_CanvasRect, and assigned as the panel's localPosition.
            Vector2 v2;
            // Overlay canvases convert with a null camera; camera-space and world-space canvases
            // need the canvas's worldCamera, otherwise the converted point lands in the wrong
            // place.
            if (TUIManager.GetInstance().canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_CanvasRect, pos, TUIManager.GetInstance().canvas.worldCamera, out v2);
            }
            else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_CanvasRect, pos, null, out v2);
            }
            m_HintAndInteractHintRectTransform.localPosition = v2;
            // The panel is a square whose side is the UI hint's RectWidth, so the default of 120
            // gives a 120×120 panel.
            m_HintAndInteractHintRectTransform.sizeDelta = new Vector2(m_UIHintController.RectWidth, m_UIHintController.RectWidth);

            // The icon panel follows the UI hint's anchor (hintTrans) only while that hint's
            // object exists and is active.
            if (m_UIHintController.hintGameObj != null && m_UIHintController.hintGameObj.activeSelf)
            {
                // 纵横比UI提示的位置
                Vector2 uiHintIconPos = TUIManager.instance.mainCamera.WorldToScreenPoint(m_UIHintController.hintTrans.position);
                Vector2 uiHintIconV2;
                if (TUIManager.GetInstance().canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_CanvasRect, uiHintIconPos, TUIManager.GetInstance().canvas.worldCamera, out uiHintIconV2);
                }
                else
                {
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_CanvasRect, uiHintIconPos, null, out uiHintIconV2);
                }
                m_HintAndInteractHintIconRectTransform.localPosition = uiHintIconV2;
                m_HintAndInteractHintIconRectTransform.sizeDelta = new Vector2(96, 96);
            }

            // This block runs after the UI-hint block, so when both hints are active in the same
            // frame the interact hint's anchor decides the icon position; in both cases the icon
            // is a fixed 96×96.
            if (m_InteractHintController.hintGameObj != null && m_InteractHintController.hintGameObj.activeSelf)
            {
                // 纵横比交互提示的位置
                Vector2 interactHintIconPos = TUIManager.instance.mainCamera.WorldToScreenPoint(m_InteractHintController.hintTrans.position);
                Vector2 interactHintIconV2;
                if (TUIManager.GetInstance().canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_CanvasRect, interactHintIconPos, TUIManager.GetInstance().canvas.worldCamera, out interactHintIconV2);
                }
                else
                {
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_CanvasRect, interactHintIconPos, null, out interactHintIconV2);
                }
                m_HintAndInteractHintIconRectTransform.localPosition = interactHintIconV2;
                m_HintAndInteractHintIconRectTransform.sizeDelta = new Vector2(96, 96);
            }
        }

        /// <summary>
        /// Guards the four selection methods. The manager's setActive sets it and Close clears it;
        /// Hide leaves it unchanged.
        /// </summary>
        public bool isActive;

        /// <summary>
        /// Shows the object as not focused. SetCommon(false) makes the UI hint use its own hintType
        /// with a zero offset, the UI hint is turned on and the interact hint off, and with
        /// joystick input the panels are left as they are.
        /// </summary>
        public void Unselected()
        {
            if (!isActive) { return;}
            m_UIHintController.SetCommon(false, CommonOffsetX, CommonOffsetY);
            // UI提示出现
            m_UIHintController.showHint = true;
            // 交互提示消失
            m_InteractHintController.showHint = false;
            if (TInputManager.instance.inputType != TInputManager.InputType.Joystick)
            {
                // The panels receive the UI hint object and null for the interact hint, matching
                // the unselected state.
                m_UIHintAndInteractHintData.SetSecondInteractObject(this, m_UIHintController.hintGameObj, null);
                m_UIHintAndInteractHintIconData.SetSecondInteractObject(this, m_UIHintController.hintGameObj, null);
                m_HintAndInteractHintGameObject.SetActive(true);
                m_HintAndInteractHintIconGameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the object as focused by swapping to the interact hint; every focus change also
        /// closes the bag and re-evaluates whether the bag should shake.
        /// </summary>
        public void Selected()
        {
            if (!isActive) { return;}
            // UI提示消失
            m_UIHintController.showHint = false;
            // 交互提示出现
            m_InteractHintController.showHint = true;

            // 关闭背包
            TUIManager.instance.uibagManager.CloseBagAction();

            // 抖动背包界面
            bool visible = TUIManager.instance.uibagManager.ShouldShakeBag();
            TUIManager.instance.uibagManager.ShakeBag(visible);

            if (TInputManager.instance.inputType != TInputManager.InputType.Joystick)
            {
                // The panels receive the interact hint object and null for the UI hint.
                m_UIHintAndInteractHintData.SetSecondInteractObject(this, null, m_InteractHintController.hintGameObj);
                m_UIHintAndInteractHintIconData.SetSecondInteractObject(this, null, m_InteractHintController.hintGameObj);
                m_HintAndInteractHintGameObject.SetActive(true);
                m_HintAndInteractHintIconGameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Works like Unselected, except that common mode is turned on for objects whose interact
        /// hint is Bag or Exchange; their UI hint then shows as CommonInteractObject at
        /// (CommonOffsetX, CommonOffsetY), which is (0, 100) with the defaults.
        /// </summary>
        public void BagUnselected()
        {
            if (!isActive) { return; }
            bool enableBag = m_InteractHintController.hintType == InteractHintType.Bag || m_InteractHintController.hintType == InteractHintType.Exchange;
            m_UIHintController.SetCommon(enableBag, CommonOffsetX, CommonOffsetY);
            // UI提示出现
            m_UIHintController.showHint = true;
            // 交互提示消失
            m_InteractHintController.showHint = false;
            if (TInputManager.instance.inputType != TInputManager.InputType.Joystick)
            {
                m_UIHintAndInteractHintData.SetSecondInteractObject(this, m_UIHintController.hintGameObj, null);
                m_UIHintAndInteractHintIconData.SetSecondInteractObject(this, m_UIHintController.hintGameObj, null);
                m_HintAndInteractHintGameObject.SetActive(true);
                m_HintAndInteractHintIconGameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Keeps the UI hint showing and the interact hint hidden while passing the interact hint
        /// object to the panels; unlike Selected, it neither closes nor shakes the bag.
        /// </summary>
        public void BagSelected()
        {
            if (!isActive) { return; }
            // UI提示出现
            m_UIHintController.showHint = true;
            // 交互提示消失
            m_InteractHintController.showHint = false;

            if (TInputManager.instance.inputType != TInputManager.InputType.Joystick)
            {
                m_UIHintAndInteractHintData.SetSecondInteractObject(this, null, m_InteractHintController.hintGameObj);
                m_UIHintAndInteractHintIconData.SetSecondInteractObject(this, null, m_InteractHintController.hintGameObj);
                m_HintAndInteractHintGameObject.SetActive(true);
                m_HintAndInteractHintIconGameObject.SetActive(true);
            }
        }

        public void Interact()
        {
        }

        /// <summary>
        /// Besides hiding both hints and both panels, clears isActive, so every later selection
        /// call returns at once until setActive enables the object again.
        /// </summary>
        public void Close()
        {
            isActive = false;
            m_UIHintController.showHint = false;
            m_InteractHintController.showHint = false;
            m_HintAndInteractHintGameObject.SetActive(false);
            m_HintAndInteractHintIconGameObject.SetActive(false);
        }

        /// <summary>
        /// Has the same visual effect as Close but keeps isActive, so the manager's Show or
        /// activate can bring the object back.
        /// </summary>
        public void Hide()
        {
            m_UIHintController.showHint = false;
            m_InteractHintController.showHint = false;
            m_HintAndInteractHintGameObject.SetActive(false);
            m_HintAndInteractHintIconGameObject.SetActive(false);
        }

        public void Show()
        {
           
        }
    }
}
