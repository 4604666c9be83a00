/*
 * Runs the chapter selection screen as a horizontal carousel. Init lays out one image per active
 * scene, in the order of the active scene names, with the selected image centred, enlarged and
 * framed in gold. Keyboard axis input polled in Update, joystick axis events and clicks forwarded
 * from each image all move the selection one step at a time, and GoIndexScene animates the result.
 * Confirming the centred chapter from the entrance menu either raises a confirmation alert or
 * sends a LoadSceneEvent, and the selection is saved to the game options. Init must run after
 * UnlockIdx is set, since that value decides which images are shown.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using Assets.Scripts.Sound;

namespace Assets.Scripts.Common
{
    public class TLevelCheckpoint : TLevel
    {
        /// <summary>
        /// Every candidate image; Init matches them by GameObject name against the active scene
        /// names.
        /// </summary>
        public RectTransform[] ChapterImageTransforms;
        /// <summary>
        /// Index of the selected chapter in sceneImageTransforms.
        /// </summary>
        private int m_CurrentIdx=0;
        /// <summary>
        /// Horizontal distance between neighbouring images, 530 + 804 = 1334 units; an image k
        /// steps from the selection sits at x 1334 × k.
        /// </summary>
        private int m_CellSpacing = 530+268*3;//单元转换

        /// <summary>
        /// Scale and frame colour for unselected images versus the selected one; set in Init and
        /// reused by GoIndexScene.
        /// </summary>
        private Vector3 m_CommonScale;
        private Vector3 m_CurrentScale;

        private Color m_CommonFrameColor;
        private Color m_CurrentFrameColor;

        private GameObject m_BackGameObject;

        /// <summary>
        /// Images in active-scene order, so index i here is scene i in activeSceneNames.
        /// </summary>
        private RectTransform[] sceneImageTransforms;
        private readonly LoadSceneEvent m_LoadSceneEvent=new LoadSceneEvent();
        /// <summary>
        /// Highest chapter index that can be shown and selected.
        /// </summary>
        public int UnlockIdx { get; set; }


        private void Awake()
        {
            // Starts with only the first chapter available until a caller raises it.
            UnlockIdx = 0;
        }

        //通过场景名称查找图片节点
        private RectTransform FindRectTransByName(string sceneName)
        {
            // Returns the first image whose name equals the scene name, or null when none does.
            for (int i = 0; i < ChapterImageTransforms.Length; i++)
            {
                if (ChapterImageTransforms[i].gameObject.name == sceneName)
                {
                    return ChapterImageTransforms[i];
                }
            }
            return null;
        }

        private void InitBack()
        {
            // The Back child is optional; without a child of that name the screen has no back
            // item.
            if (gameObject.transform.Find("Back") != null)
            {
                m_BackGameObject = gameObject.transform.Find("Back").gameObject;
                // Label, size and font follow the language in effect at each activation.
                m_BackGameObject.GetComponent<Text>().text = TInternationalization.Back[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                m_BackGameObject.GetComponent<Text>().fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(TMonoSingleton<TUIManager>.instance.SystemLanguage);
                m_BackGameObject.GetComponent<Text>().font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(TMonoSingleton<TUIManager>.instance.SystemLanguage);
                // Shown only when the original input type is not joystick.
                m_BackGameObject.gameObject.SetActive(TPrefabSingleton<TInputManager>.instance.originInputType != TInputManager.InputType.Joystick);
                m_BackGameObject.GetComponent<TMenuItem>().CanNormalFirstItem = true;
                m_BackGameObject.GetComponent<TMenuItem>().exitChangeColor = true;
                // Clicking Back reaches TriggerAction.
                m_BackGameObject.GetComponent<TMenuItem>().AddTriggerEvent(TriggerAction);
            }
        }

        public void Init()
        {
            m_CommonScale = new Vector3(0.52f, 0.52f, 1);
            m_CurrentScale = Vector3.one;

            m_CommonFrameColor = new Color(0.49f, 0.49f, 0.49f);
            m_CurrentFrameColor = new Color(0.8f, 0.686f, 0.4f);
            //添加最后一使用的场景
            m_CurrentIdx = TMonoSingleton<TUIManager>.instance.gameOptionSet.lastSelectChapter;
            // All images start hidden; only those for active scenes up to UnlockIdx are shown
            // again below.
            for (int i = 0; i < ChapterImageTransforms.Length; i++)
            {
                ChapterImageTransforms[i].gameObject.SetActive(false);
            }
			
			
			
            string[] activesNames = TMonoSingleton<TUIManager>.instance.gameScenes.activeSceneNames;
            sceneImageTransforms=new RectTransform[activesNames.Length];
            //按序查找场景名称
            for (int i = 0; i < activesNames.Length; i++)
            {
                // Each active scene name must have a matching image, since the result is
                // dereferenced in both branches below.
                sceneImageTransforms[i] = FindRectTransByName(activesNames[i]);
                
                // Example with UnlockIdx 2 and saved selection 1: images 0 to 2 are shown at x
                // -1334, 0 and 1334; image 1 is at full size with a gold frame and logo, the
                // others at 0.52 scale with a grey frame.
                if (i <= UnlockIdx)
                {
                    sceneImageTransforms[i].gameObject.SetActive(true);

                    sceneImageTransforms[i].anchoredPosition = new Vector3(m_CellSpacing*(i-m_CurrentIdx),0,0);
                    //缩放
                    sceneImageTransforms[i].transform.localScale = i==m_CurrentIdx? new Vector3(1, 1, 1):
                        new Vector3(0.52f, 0.52f, 1);

                    //frame color
                    sceneImageTransforms[i].transform.Find("Image").GetComponent<Image>().color =
                        i == m_CurrentIdx ? m_CurrentFrameColor : m_CommonFrameColor;

                    sceneImageTransforms[i].transform.Find("Logo").gameObject.SetActive( i == m_CurrentIdx?true:false);
                    // Inside this branch i never exceeds UnlockIdx, so the lock overlay is always
                    // hidden here.
                    sceneImageTransforms[i].transform.Find("Lock").gameObject.SetActive(i>UnlockIdx);
                }
                else
                {
                    // Chapters past UnlockIdx stay hidden.
                    sceneImageTransforms[i].gameObject.SetActive(false);
                }
            }
        }

        void Start()
        {
            //切换控制
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_InputControllerChanged,
                this.InputControllerChangedAction);

            // These two listeners last for the object's whole lifetime, unlike the button
            // listeners tied to SetLevelActive, and are removed in OnDestroy.
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_LoadScene,LoadSceneAction);

        }

        void OnDestroy()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InputControllerChanged, InputControllerChangedAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_LoadScene, LoadSceneAction);
        }
        private float m_horizontal;
        private float m_vertical;
        /// <summary>
        /// Minimum seconds between keyboard axis steps; as a public field it can be edited in the
        /// Unity inspector.
        /// </summary>
        public float m_JoystickAxisDelay = 0.25f;
        // 从上一移动到当前经历的总时间
        private float m_LastTotalJosystickAxisDelay;

        void Update()
        {
            // Polling is for keyboard control only; joystick steps come through
            // UIDelayJoystickAxisAction.
            if (!TPrefabSingleton<TInputManager>.instance.CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                return;
            }

            // The timer keeps running while no axis is held, so the first press after a pause
            // moves at once, and holding a direction steps about four times a second with the 0.25
            // s delay.
            m_LastTotalJosystickAxisDelay += Time.deltaTime;

            if (TPrefabSingleton<TInputManager>.instance.GetAxisValue(out this.m_horizontal, out m_vertical) &&
                (m_LastTotalJosystickAxisDelay > m_JoystickAxisDelay))
            {
                m_LastTotalJosystickAxisDelay = 0;
                PickItem(m_horizontal);
            }
        }

        private void PickItem(float horizontal)
        {
            // A positive horizontal value moves right, a negative one left, and zero changes
            // nothing; GoIndexScene runs either way, so even an unchanged or blocked step replays
            // the tweens and the select sound.
            if (horizontal > 0)
            {
                GoNextScene();
            }
            else if (horizontal < 0)
            {
                GoPreviousScene();
            }
            GoIndexScene(m_CurrentIdx);
        }

        private void UIReturnAction(TGameObjEvent param)
        {
            // Return is handled only for joysticks and Escape only for other input types, because
            // RegisterLevelListener subscribes both for every input type.
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }
            UIReturnButtonEvent returnButtonEvent = param as UIReturnButtonEvent;
            if (returnButtonEvent == null)
            {
                return;
            }

            if (returnButtonEvent.isButtonDown)
            {
                PlayBackSound();
                Back();
            }
        }

        private void UIEscapeAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }

            UIEscapeButtonEvent escapeButtonEvent = param as UIEscapeButtonEvent;
            if (escapeButtonEvent == null)
            {
                return;
            }

            if (escapeButtonEvent.isButtonDown)
            {
                PlayBackSound();
                this.Back();
            }
        }

        public void Back()
        {
            // From an in-game menu it returns to the chapter menu; from the entrance menu it first
            // saves the selection, so the carousel reopens on it.
            if (!TMonoSingleton<TUIManager>.instance.menuManager.isEntranceMenu)
            {
                BackToChapter();
            }
            else
            {
                TMonoSingleton<TUIManager>.instance.gameOptionSet.lastSelectChapter = m_CurrentIdx;
                TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
                BackToEntrance();
            }
        }

        public void GoIndexScene(int currentIdx)
        {
            // Tweens the selected image to full scale over 0.5 s and its two neighbours to 0.52,
            // setting frame colour and logo to match. The select sound plays for every image
            // touched, so up to three times. Images further away keep the scale they got in Init
            // or when they were last a neighbour. Then every image slides so the selection lands
            // at x 0: moving from 1 to 2, image 0 goes to -2668, image 1 to -1334 and image 2 to
            // 0. With an out-of-range index only the in-range neighbour changes and nothing
            // slides.
            if (currentIdx > -1 && currentIdx<sceneImageTransforms.Length)
            {
                sceneImageTransforms[currentIdx].DOScale(m_CurrentScale, 0.5f);
                sceneImageTransforms[currentIdx].transform.Find("Image").GetComponent<Image>().color = m_CurrentFrameColor;
                sceneImageTransforms[currentIdx].transform.Find("Logo").gameObject.SetActive(true);

                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
            }
            if ((currentIdx + 1) > -1 && (currentIdx + 1)<sceneImageTransforms.Length)
            {
                sceneImageTransforms[currentIdx + 1].DOScale(m_CommonScale, 0.5f);
                sceneImageTransforms[currentIdx + 1].transform.Find("Image").GetComponent<Image>().color = m_CommonFrameColor;
                sceneImageTransforms[currentIdx + 1].transform.Find("Logo").gameObject.SetActive(false);
                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);

            }
            if ((currentIdx-1) > -1 && (currentIdx-1)<sceneImageTransforms.Length)
            {
                sceneImageTransforms[currentIdx - 1].DOScale(m_CommonScale, 0.5f);
                sceneImageTransforms[currentIdx - 1].transform.Find("Image").GetComponent<Image>().color = m_CommonFrameColor;
                sceneImageTransforms[currentIdx - 1].transform.Find("Logo").gameObject.SetActive(false);
                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
            }
           
            if (currentIdx > -1 && currentIdx<sceneImageTransforms.Length)
            {
                for (int i = 0; i < sceneImageTransforms.Length; i++)
                {
                    int imgPos =m_CellSpacing*(i-currentIdx);
                    sceneImageTransforms[i].DOAnchorPosX(imgPos, 0.5f);
                }
            }
        }

        public void GoPreviousScene()
        {
            // Steps left by one only if the result stays at 0 or above and within UnlockIdx.
            if ((m_CurrentIdx - 1) >= 0 && (m_CurrentIdx - 1) <= UnlockIdx)
            {
                m_CurrentIdx = m_CurrentIdx - 1;
            }
        }

        public void GoNextScene()
        {
            // Steps right by one only if the result stays inside the image list and within
            // UnlockIdx; with UnlockIdx 2 the selection stops at 2.
            if ((m_CurrentIdx + 1) < sceneImageTransforms.Length && (m_CurrentIdx + 1) <= UnlockIdx)
            {
                m_CurrentIdx = m_CurrentIdx + 1;

            }
        }

        public void ClickIndex(int idx)
        {
            // Clicking any image left or right of the selection moves just one step toward it,
            // however far away it is; clicking the selected image starts it, but only from the
            // entrance menu.
            if (idx < m_CurrentIdx)
            {
                GoPreviousScene();
                GoIndexScene(m_CurrentIdx);
            }
            else if (idx > m_CurrentIdx)
            {
                GoNextScene();
                GoIndexScene(m_CurrentIdx);
            }
            else
            {
                if (TMonoSingleton<TUIManager>.instance.menuManager.isEntranceMenu)
                {
                    // When LastUnlockSceneName returns a non-empty name, a LoadNewLevel
                    // confirmation alert is raised instead of loading at once.
                    if (!string.IsNullOrEmpty(TPrefabSingleton<TSceneDataManager>.instance.LastUnlockSceneName()))
                    {
                        TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true, TLevelAlert.BackType.Checkpoint, TLevelAlert.ActionType.LoadNewLevel);
                    }
                    else
                    {
                        DoLoadScene();
                    }
                    // The selection is saved whether loading starts now or waits for the alert.
                    TMonoSingleton<TUIManager>.instance.gameOptionSet.lastSelectChapter = m_CurrentIdx;
                    TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
                }
            }
        }

        private void UIDelayJoystickAxisAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }
            UIDelayJoystickAxisEvent delayJoystickAxisEvent = param as UIDelayJoystickAxisEvent;
            if (delayJoystickAxisEvent == null)
            {
                return;
            }
            // Joystick axis events go straight to PickItem, without the Update timer.
            PickItem(delayJoystickAxisEvent.horizontal);
        }

        protected override void TriggerAction(string parentName, string aname)
        {
            // Only the Back item triggers anything here.
            if ("Back".Equals(aname))
            {
                Back();
            }
        }

        private void UIInteractAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }
            UIInteractButtonEvent interactButtonEvent = param as UIInteractButtonEvent;
            if (interactButtonEvent == null)
            {
                return;
            }

            // Acts on the button's release, not its press, unlike the Return and Escape handlers.
            if (!interactButtonEvent.isButtonDown)
            {
                // 未开放场景, 禁止进入.
                if (m_CurrentIdx > UnlockIdx)
                {
                    Debug.Log("The scene is locked");
                    return;
                }
                if (TMonoSingleton<TUIManager>.instance.menuManager.isEntranceMenu)
                {
                    if (!string.IsNullOrEmpty(TPrefabSingleton<TSceneDataManager>.instance.LastUnlockSceneName()))
                    {
                        TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true, TLevelAlert.BackType.Checkpoint, TLevelAlert.ActionType.LoadNewLevel);
                    }
                    else
                    {
                        DoLoadScene();
                    }
                    TMonoSingleton<TUIManager>.instance.gameOptionSet.lastSelectChapter = m_CurrentIdx;
                    TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
                }
                else
                {
                    Debug.LogError("非Entrance,不能直接加载关卡");
                }
            }
        }

		public void DoLoadScene()
		{
			string[] activeSceneNames=TMonoSingleton<TUIManager>.instance.gameScenes.activeSceneNames;
			// Clamps the selection into the active scene list before reading it: with 5 scenes, an
			// index of 7 becomes 4 and -1 becomes 0.
			if(m_CurrentIdx<0)
			{
				m_CurrentIdx=0;
			}
			else if(m_CurrentIdx>=activeSceneNames.Length)
			{
				m_CurrentIdx=activeSceneNames.Length-1;
			}
			string sceneName=activeSceneNames[m_CurrentIdx];
            // The same LoadSceneEvent instance is reused for every send; only its scene name is
            // replaced.
            m_LoadSceneEvent.sceneName = sceneName;
            TMonoSingleton<TEventManager>.instance.SendEvent(m_LoadSceneEvent);
		
		}

	    private void LoadSceneAction(TGameObjEvent param)
	    {
            // Listens for every LoadSceneEvent, including the ones this screen sends, and only
            // logs the scene name.
            LoadSceneEvent loadSceneEvent = param as LoadSceneEvent;
            if (loadSceneEvent == null)
            {
                return;
            }
            Debug.Log("LoadSceneAction sceneName:"+loadSceneEvent.sceneName);
        }

        private void BackToChapter()
        {
            Debug.Log("BackToChapter");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelChapterActive(true, false);
        }

        private void BackToEntrance()
        {
            Debug.Log("BackToEntrance");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelEntranceActive(true, false);
        }

        public override void SetLevelActive(bool isActive, bool highlightFirstItem)
        {
            // Button listeners and the Back label are set up on each activation, before the object
            // is shown; hiding removes the listeners first.
            if (isActive)
            {
                RegisterLevelListener();
                InitBack();
            }
            else
            {
                UnRegisterLevelListener();
            } 
            gameObject.SetActive(isActive);
        }

        //切换控制
        private void InputControllerChangedAction(TGameObjEvent param)
        {
            InputControllerChangedEvent inputControllerChangedEvent = param as InputControllerChangedEvent;
            if (inputControllerChangedEvent == null)
            {
                return;
            }
            Transform back = gameObject.transform.Find("Back");
            if (back!=null)
            {
                // inputCtrlFlag is a bit mask; Back is hidden only when it holds exactly the
                // joystick bit, so joystick together with any other bit still shows it.
                back.gameObject.SetActive(inputControllerChangedEvent.inputCtrlFlag != 1 << (int)TInputManager.InputType.Joystick);
            }
            
        }
    
        private void RegisterLevelListener()
        {
            // All four button listeners are registered whatever the input type; each handler
            // filters by the current type itself.
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener (TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
        }

        private void UnRegisterLevelListener()
        {
		    TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
		    TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
		    TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
		}
    }
}
