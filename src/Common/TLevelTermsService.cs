/*
 * Shows a terms-of-service screen: it stacks three text blocks into a scrollable content area,
 * moves a slider indicator to match the scroll position, and offers Accept and Decline on the
 * first showing or a single OK button otherwise. SetLevelActive records which mode applies,
 * registers or unregisters the joystick listeners, and calls RefreshInterface to lay out text and
 * buttons and reset the scroll. With a joystick, the left axis moves the highlight between buttons
 * and the right stick scrolls the text every frame. Accept and OK end in DoAction, which either
 * saves acceptance and opens the save level or returns to settings; Decline quits the application.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
    public class TLevelTermsService : TLevel
    {

        public ScrollRect TermsScrollRect;
        public RectTransform ContentRect;
        public GameObject[] ItemGameObjects;
        public GameObject[] TermsServiceText;
        public RectTransform SliderRectTransform;

        public Text VersionText;
        public Text[] texts;
        public RectTransform Content = null;
        private TMenuItem[] m_LevelItems;

        /// <summary>
        /// Largest scroll offset (content height minus viewport height), set in RefreshInterface;
        /// it bounds right-stick scrolling and maps the scroll position onto the slider.
        /// </summary>
        private float m_MaxY = 0f;
        /// <summary>
        /// Right-stick scroll speed in units per second of unscaled time, so it still scrolls while
        /// the game is paused.
        /// </summary>
        private float m_Speed = 1000f;
        /// <summary>
        /// True while the screen is the first-launch prompt; it selects the Accept/Decline layout
        /// and actions instead of OK.
        /// </summary>
        private bool m_IsFirst = true;
        /// <summary>
        /// Slider travel, negative so the thumb moves down as content scrolls; UpdateContentRect
        /// uses its negation as the track length.
        /// </summary>
        private float m_SliderBarHeight = -1035f;

        void Start()
        {
            base.Start();
            VersionText.text = TUIManager.instance.Version;
        }

        void Update()
        {
            // Example: content at y=500 with m_MaxY 1000 gives p=0.5, so the thumb sits at -517.5.
            float p = ContentRect.anchoredPosition.y / m_MaxY;
            SliderRectTransform.anchoredPosition = new Vector2(0f, p * m_SliderBarHeight);
            float vertical = Input.GetAxis("RightVertical");
            UIRightJoystickAxisAction(vertical);
        }

        private void Back()
        {
            Debug.Log("Back");
            // On the first-launch prompt Back does nothing, so the return button cannot skip
            // accepting or declining.
            if (!m_IsFirst)
            {
                TUIManager.instance.menuManager.SetLevelSettingsActive(true, false);
                TUIManager.instance.gameOptionSet.Save();
            }
        }

        public void UpdateContentRect(float height)
        {
            // Maps a slider position back to a content offset, inverted and clamped: height 0 or
            // below gives m_MaxY, height past 1035 gives 0. Example: height 258.75 gives weight
            // 0.75 and offset 0.75 * m_MaxY.
            float total = -m_SliderBarHeight;
            float weight;
            if (height < 0f)
            {
                weight = 1f;
            }
            else if (height > total)
            {
                weight = 0f;
            }
            else
            {
                weight = (total - height) / total;
            }
            ContentRect.anchoredPosition = new Vector2(0f, weight * m_MaxY);
        }

        /// <summary>
        /// Listeners are registered and the layout refreshed before any input can reach the screen.
        /// </summary>
        public override void SetLevelActive(bool isActive, bool isFirst)
        {
            m_IsFirst = isFirst;
            if (isActive)
            {
                RegisterLevelListener();
                gameObject.SetActive(true);
                RefreshInterface();
                if (m_IsFirst)
                {
                    TermsScrollRect.vertical = true;
                    SliderRectTransform.Find("R").gameObject.SetActive(false);
                }
                else
                {
                    // Outside the first launch, drag scrolling is enabled only for non-joystick
                    // input, and the "R" child of the slider is shown only for joystick input; on
                    // first launch dragging is always on and "R" is hidden.
                    bool flag = !(TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick);
                    TermsScrollRect.vertical = flag;
                    SliderRectTransform.Find("R").gameObject.SetActive(!flag);
                }
            }
            else
            {
                UnRegisterLevelListener();
            }
            gameObject.SetActive(isActive);
        }

        private void RefreshInterface()
        {
            // Layout runs only with exactly three texts, stacking them top to bottom. Example:
            // heights 400, 600 and 300 give content 1300 tall, offsets 0, -400 and -1000, and with
            // a 700-tall viewport m_MaxY is 600.
            if (texts.Length == 3)
            {
                float height1 = texts[0].preferredHeight;
                float height2 = texts[1].preferredHeight;
                float height3 = texts[2].preferredHeight;
                Content.sizeDelta = new Vector2(Content.sizeDelta.x, (height1 + height2 + height3));
                m_MaxY = Content.sizeDelta.y - TermsScrollRect.GetComponent<RectTransform>().rect.height;
                texts[0].GetComponent<RectTransform>().sizeDelta = new Vector2(1800f, height1);
                texts[1].GetComponent<RectTransform>().sizeDelta = new Vector2(1800f, height2);
                texts[2].GetComponent<RectTransform>().sizeDelta = new Vector2(1800f, height3);
                texts[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -height1);
                texts[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -height1 - height2);
            }

            if (m_IsFirst)
            {
                ItemGameObjects[0].SetActive(true);
                ItemGameObjects[1].SetActive(true);
                ItemGameObjects[2].SetActive(false);
                ItemGameObjects[0].GetComponentInChildren<Text>().text = "Accept";
                ItemGameObjects[1].GetComponentInChildren<Text>().text = "Decline";
            }
            else
            {
                ItemGameObjects[0].SetActive(false);
                ItemGameObjects[1].SetActive(false);
                ItemGameObjects[2].SetActive(true);
                // OK is localised by system language; Accept and Decline use fixed labels.
                ItemGameObjects[2].GetComponentInChildren<Text>().text = TInternationalization.OK[TUIManager.instance.SystemLanguage];
            }

            // Items are gathered after the buttons are toggled, and GetComponentsInChildren skips
            // inactive objects, so the list follows the buttons just shown.
            m_LevelItems = GetComponentsInChildren<TMenuItem>();
            for (int i = 0; i < m_LevelItems.Length; i++)
            {
                UnityEngine.Events.UnityAction<string, string> tempHightLightEvent = new UnityEngine.Events.UnityAction<string, string>(HightlightAction);
                UnityEngine.Events.UnityAction<string, string> tempTriggerEvent = new UnityEngine.Events.UnityAction<string, string>(TriggerAction);
                m_LevelItems[i].AddHightlightEvent(tempHightLightEvent);
                m_LevelItems[i].AddTriggerEvent(tempTriggerEvent);
                m_LevelItems[i].commonColor = new Color(0.4f, 0.3725f, 0.27f);
            }
            // The first item starts highlighted so a joystick user always has a selection.
            if (m_LevelItems.Length > 0)
            {
                m_LevelItems[0].Hightlight();
            }
            // Each refresh starts the text scrolled to the top.
            ContentRect.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Joystick only: pressing shows the hold state, releasing restores the highlight and runs
        /// DoAction. The int.MaxValue sentinel from LevelHightlightIndex fails the length check, so
        /// nothing happens when no item is highlighted.
        /// </summary>
        void UIInteractAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;
            if (!TUIManager.instance.menuManager.menuEnabled)
                return;

            int index = LevelHightlightIndex();
            if (m_LevelItems == null || index >= m_LevelItems.Length)
                return;

            UIInteractButtonEvent e = param as UIInteractButtonEvent;
            if (e == null)
                return;
            if (e.isButtonDown)
            {
                m_LevelItems[LevelHightlightIndex()].Hold();
            }
            else
            {
                m_LevelItems[LevelHightlightIndex()].Hightlight();
                DoAction();
            }
        }

        private void HightlightAction(string parentName, string aname)
        {
            // Returns every highlighted item to normal.
            for (int i = 0; i < m_LevelItems.Length; i++)
            {
                if (m_LevelItems[i].isHightlight)
                {
                    m_LevelItems[i].Normal();
                }
            }
        }

        public void DoAction()
        {
            // The confirm sound plays before any branch, including a quit.
            Assets.Scripts.Sound.TSoundRelationship.instance.PlayForKey(TConstants.UIMenuConfirmKey);

            int index = LevelHightlightIndex();
            if (m_IsFirst)
            {
                // On first launch index 1 quits; any other index, including the int.MaxValue
                // sentinel, records acceptance, saves, and opens the save level.
                if (index == 1)
                {
                    Application.Quit();
                }
                else
                {
                    TUIManager.instance.gameOptionSet.acceptTermsService = true;
                    TUIManager.instance.gameOptionSet.Save();
                    TUIManager.instance.menuManager.SetLevelSave(true, false);
                }
            }
            else
            {
                Back();
            }
        }

        void UIReturnAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            UIReturnButtonEvent e = param as UIReturnButtonEvent;
            if (e == null)
                return;

            // Acts only on press, not release; on first launch the back sound plays but Back does
            // nothing.
            if (e.isButtonDown)
            {
                PlayBackSound();
                Back();
            }
        }

        private void RegisterLevelListener()
        {
            TEventManager.instance.RegisterEventListener(
                TGameObjEventType.EventType_UI_DelayJoystickAxis,
                new GameObjEventHandler(UIDelayJoystickAxisAction)
            );
            TEventManager.instance.RegisterEventListener(
                TGameObjEventType.EventType_UI_InteractButton,
                new GameObjEventHandler(UIInteractAction)
            );
            TEventManager.GetInstance().RegisterEventListener(
                TGameObjEventType.EventType_UI_ReturnButton,
                new GameObjEventHandler(UIReturnAction)
            );
        }

        private void UnRegisterLevelListener()
        {
            TEventManager.instance.UnRegisterEventListener(
                TGameObjEventType.EventType_UI_DelayJoystickAxis,
                new GameObjEventHandler(UIDelayJoystickAxisAction)
            );

            TEventManager.instance.UnRegisterEventListener(
                TGameObjEventType.EventType_UI_InteractButton,
                new GameObjEventHandler(UIInteractAction)
            );

            TEventManager.GetInstance().UnRegisterEventListener(
                TGameObjEventType.EventType_UI_ReturnButton,
                new GameObjEventHandler(UIReturnAction)
            );
        }

        private void UpdateItemChild(int idx)
        {
            Debug.Log("idx:" + idx);
            // Clamps the requested index: 0 to 1 on first launch, always 0 otherwise. Example:
            // with nothing highlighted, index + 1 wraps int.MaxValue to int.MinValue and clamps to
            // 0, while index - 1 gives int.MaxValue - 1 and clamps to 1.
            if (m_IsFirst)
            {
                if (idx > 1)
                {
                    idx = 1;
                }
                else if (idx < 0)
                {
                    idx = 0;
                }
            }
            else
            {
                idx = 0;
            }

            LevelHightlight(idx);
        }

        private void LevelHightlight(int idx = 0)
        {
            // An idx outside the list leaves every item normal.
            for (int i = 0; i < m_LevelItems.Length; i++)
            {
                if (idx == i)
                {
                    m_LevelItems[i].Hightlight();
                }
                else
                {
                    m_LevelItems[i].Normal();
                }
            }
        }

        private int LevelHightlightIndex()
        {
            // int.MaxValue is the sentinel when there are no items or none is highlighted; callers
            // compare it against the item count.
            if (m_LevelItems == null)
            {
                return int.MaxValue;
            }
            for (int i = 0; i < m_LevelItems.Length; i++)
            {
                if (m_LevelItems[i].isHightlight)
                {
                    return i;
                }
            }
            return int.MaxValue;
        }

        private void UIDelayJoystickAxisAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            // The base handler runs before the horizontal axis moves the highlight left or right
            // by one.
            base.UIDelayJoystickAxisAction(param);
            UIDelayJoystickAxisEvent e = param as UIDelayJoystickAxisEvent;
            if (e == null)
                return;

            int index = LevelHightlightIndex();
            if (e.horizontal < 0f)
            {
                UpdateItemChild(index - 1);
            }
            else if (e.horizontal > 0f)
            {
                UpdateItemChild(index + 1);
            }
        }

        private void UIRightJoystickAxisAction(float vertical)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            // Example: at 1000 units per second and a 0.016 s frame, content moves 16 units,
            // clamped to the range 0 to m_MaxY.
            float newY = Time.unscaledDeltaTime * m_Speed;
            if (vertical > 0f)
            {
                float t = Mathf.Min(ContentRect.anchoredPosition.y + newY, m_MaxY);
                ContentRect.anchoredPosition = new Vector2(ContentRect.anchoredPosition.x, t);
            }
            else if (vertical < 0f)
            {
                float t = Mathf.Max(ContentRect.anchoredPosition.y - newY, 0f);
                ContentRect.anchoredPosition = new Vector2(ContentRect.anchoredPosition.x, t);
            }
        }

        protected override void TriggerAction(string parentName, string aname)
        {
            // Dispatches on the parent name. Decline quits without the confirm sound. Accept and
            // OK go through DoAction, which acts on the highlighted index rather than on which
            // button fired.
            if ("Accept".Equals(parentName))
            {
                DoAction();
            }
            else if ("Decline".Equals(parentName))
            {
                Application.Quit();
            }
            else if ("OK".Equals(parentName))
            {
                DoAction();
            }
        }
    }
}
