/*
 * Runs a settings page with rows for language, object hints and input device, followed by a back
 * row. Each choice row keeps its current value as an int in m_DataRecord, which is loaded from the
 * shared option set. Joystick axis events and pointer clicks (through UpdateItemChildWithIndex)
 * both end in UpdateItemChild. That method checks the new value, writes it to the option set at
 * once, redraws the row's widgets and plays a select sound. SetLevelActive adds the UI event
 * listeners when the page opens and removes them when it closes, reloading the records and the
 * layout each time it opens. Back shows the level-settings page and saves the option set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Assets.Scripts.Common
{
	public class TLevelGamePlay : TLevel
	{	
        /// <summary>
        /// Row labels from top to bottom, where row i takes its strings from
        /// m_InternationalizationText[i], so there may be at most four rows. Rows 0 to 2 may hold a
        /// "Child" transform with their choice widgets, and row 3 is the one TriggerAction maps to
        /// Back.
        /// </summary>
        public Text[] TextItemList;
        /// <summary>
        /// Help panel for keyboard bindings, shown only while the input record is 0.
        /// </summary>
        public GameObject Keyboard;
        /// <summary>
        /// Help panel for controller bindings, shown for any other input record.
        /// </summary>
        public GameObject Controller;
        /// <summary>
        /// The two option labels of the input row, in the order mouse/keyboard then controller.
        /// InitItem5Child uses these instead of searching the row's child transform.
        /// </summary>
        public Text[] MenuItem3TextList;
        
        /// <summary>
        /// One string array per row, in the same order as TextItemList, each indexed by language
        /// number.
        /// </summary>
        private readonly List<string[]> m_InternationalizationText;
        private int m_SystemLanguage;
        /// <summary>
        /// Index 0 is a position in LanguageList, index 1 is 0 for hints on and 1 for off, and
        /// index 2 is the input type (0 for mouse/keyboard, 1 for controller).
        /// </summary>
        private int[] m_DataRecord;

        public TLevelGamePlay()
        {
            m_InternationalizationText = new List<string[]>
            {
                TInternationalization.Language,
                TInternationalization.ObjectHints,
                TInternationalization.ControlDevice,
                TInternationalization.Back,
            };
        }

		/// <summary>
		/// SetLevelActive calls this again if the array is still null, so the records exist even
		/// when that call comes before Awake.
		/// </summary>
		private void Init ()
		{
			m_DataRecord = new int[3];
        }
        
        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// The language and records are read before base.Start and the layout pass, because
        /// RefreshInterface indexes strings and widgets with them.
        /// </summary>
        private void Start()
        {
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
            InitDataRecord();
            base.Start();
            RefreshInterface();
        }
        
        float GetLineSpacing(int systemLanguage)
        {
            return 180;
        }

        /// <summary>
        /// Stacks the rows top-down, then sets each row's text, font and size for the current
        /// language and redraws its choice widgets from m_DataRecord. Because it reads the records,
        /// they must be loaded first.
        /// </summary>
        private void RefreshInterface()
        {
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
            for (var i = 0; i < TextItemList.Length; i++)
            {
                // Row 0 keeps its authored position. Every later row sits 180 below the anchored y
                // of the row above and sets that row's height to 180. For example, row 0 at y 0
                // puts rows 1 to 3 at -180, -360 and -540, and the last row's height is never
                // changed.
                if (i != 0)
                {
                    var topTextRectTransform = TextItemList[i - 1].GetComponent<RectTransform>();
                    TextItemList[i].GetComponent<RectTransform>().anchoredPosition
                        = new Vector2(0, topTextRectTransform.anchoredPosition.y - GetLineSpacing(m_SystemLanguage));
                    topTextRectTransform.sizeDelta = new Vector2(topTextRectTransform.sizeDelta.x,
                        GetLineSpacing(m_SystemLanguage));
                }

                // m_SystemLanguage must be a valid index into every row's string array.
                TextItemList[i].text = m_InternationalizationText[i][m_SystemLanguage];
                TextItemList[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
                
                var tmenu = TextItemList[i].GetComponent<TMenuItem>();
                // Hold is turned off on every row that has a TMenuItem except the last one.
                if (tmenu != null && i != TextItemList.Length-1)
                {
                    TextItemList[i].GetComponent<TMenuItem>().holdEnabled = false;
                }
                
                var childTransform = TextItemList[i].GetComponent<RectTransform>().Find("Child");
                if (childTransform != null)
                {
                    // Rows map to their initializers by index, so row 2, the input row, uses
                    // InitItem5Child.
                    if (i == 0)
                    {
                        InitItem1Child(childTransform, m_DataRecord[0]);
                    }
                    else if (i == 1)
                    {
                        InitItem2Child(childTransform, m_DataRecord[1]);
                    }
                    else if (i == 2)
                    {
                        InitItem5Child(childTransform, m_DataRecord[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets only the font and size for the current language; callers set the strings and
        /// colours.
        /// </summary>
        private void SetCommonTexts(Text[] texts)
        {
            for (var i = 0; i < texts.Length; i++)
            {
                texts[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                texts[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
            }
        }

		/// <summary>
		/// Draws the language selector. All images are cleared first, then an arrow image is
		/// coloured only where a step is possible. With three languages, idx 0 lights only the
		/// right arrow and idx 2 only the left one. The name shown comes from m_SystemLanguage,
		/// while idx drives only the arrows.
		/// </summary>
		private void InitItem1Child (Transform childTransform, int idx)
		{
			var images = childTransform.GetComponentsInChildren<Image>();
			foreach (var image in images)
			{
				image.color = Color.clear;
			}

			var texts = childTransform.GetComponentsInChildren<Text>();
			if (texts.Length == 1)
			{
				var languageName = TInternationalization.LanguageList[m_SystemLanguage];
				texts[0].text = languageName;
				texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				SetCommonTexts(texts);

				// The arrows are handled only when there are exactly two images, ordered left then
				// right.
				if (images.Length == 2)
				{
					if (idx > 0)
					{
						images[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
					}

					if (idx < TInternationalization.LanguageList.Count-1)
					{
						images[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
					}
				}
			}
		}

		/// <summary>
		/// Draws the On/Off pair: idx 0 highlights On, and any other value highlights Off.
		/// </summary>
		private void InitItem2Child(Transform childTransform, int idx)
		{
			var texts = childTransform.GetComponentsInChildren<Text>();

			if (texts.Length == 2)
			{
				SetCommonTexts(texts);
				texts[0].text = TInternationalization.On[m_SystemLanguage];
				texts[1].text = TInternationalization.Off[m_SystemLanguage];
				if (idx == 0)
				{
					texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
					texts[1].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
				}
				else
				{
					texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
					texts[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				}
			}
		}

		/// <summary>
		/// childTransform is not used here, because the labels come from MenuItem3TextList.
		/// </summary>
		private void InitItem5Child(Transform childTransform, int idx)
		{
			var texts = MenuItem3TextList;
			if (MenuItem3TextList.Length == 2)
			{
				SetCommonTexts(texts);
				texts[0].text = TInternationalization.MouseKeyboard[m_SystemLanguage];
				texts[1].text = TInternationalization.Controller[m_SystemLanguage];
				if (idx == 0)
				{
					texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
					// While no joystick is connected, the controller label is grey, matching
					// UpdateItemChild forcing this row to 0.
					texts[1].color = TPrefabSingleton<TInputManager>.instance.detectJoystickConnected()? TMonoSingleton<TUIManager>.instance.menuManager.commonColor : Color.grey;
				}
				else
				{
					texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
					texts[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				}
			}

			if (idx == 0)
			{
				// The panel is turned on before GetComponentsInChildren runs, because that call
				// skips inactive objects by default and would find no labels.
				Keyboard.SetActive(true);
				Controller.SetActive(false);
				
				var keyboardTexts = Keyboard.transform.GetComponentsInChildren<Text>();
				Debug.Log("KeyboardTexts:"+keyboardTexts.Length);
				// The labels are filled only when exactly four are found, in hierarchy order, so
				// reordering the panel's children changes which string goes where.
				if (keyboardTexts.Length == 4)
				{
					keyboardTexts[0].text = TInternationalization.KeyboardPauseMenuAndBack[m_SystemLanguage];
					keyboardTexts[1].text = TInternationalization.KeyboardCharacterMove[m_SystemLanguage];
					keyboardTexts[2].text = TInternationalization.KeyboardInteract[m_SystemLanguage];
					keyboardTexts[3].text = TInternationalization.KeyboardCancel[m_SystemLanguage];

					for(int i=0;i<keyboardTexts.Length;i++)
					{
						keyboardTexts[i].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
						keyboardTexts[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
					}
				}
			}
			else
			{
				Keyboard.SetActive(false);
				Controller.SetActive(true);
				
				var controllerTexts = Controller.transform.GetComponentsInChildren<Text>();
				Debug.Log("ControllersTexts:"+controllerTexts.Length);
				// As with the keyboard panel, the labels are filled only for an exact count of
				// five, in hierarchy order.
				if (controllerTexts.Length == 5)
				{
					controllerTexts[0].text = TInternationalization.JoystickChacterMove[m_SystemLanguage];
					controllerTexts[1].text = TInternationalization.JoystickPauseMenu[m_SystemLanguage];
					controllerTexts[2].text = TInternationalization.JoystickInventory[m_SystemLanguage];
					controllerTexts[3].text = TInternationalization.JoystickBack[m_SystemLanguage];
					controllerTexts[4].text = TInternationalization.JoystickInteract[m_SystemLanguage];
					
					for(int i=0;i<controllerTexts.Length;i++)
					{
						controllerTexts[i].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
						controllerTexts[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
					}
				}
			}
		}

		/// <summary>
		/// The settings page is shown first, then the option set is saved. Changes were already
		/// written to the option set as they were made.
		/// </summary>
		private void Back()
		{
			Debug.Log("Back");
			TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, false);
			TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
		}

		/// <summary>
		/// Acts only in joystick mode. A horizontal push moves the highlighted row's record down or
		/// up by one, and UpdateItemChild does all the range checks. For example, left on language
		/// 0 gives -1, which is rejected.
		/// </summary>
		private void UIDelayJoystickAxisAction (TGameObjEvent param)
		{
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				return;
			}
			base.UIDelayJoystickAxisAction(param);
			var paramData = param as UIDelayJoystickAxisEvent;
			if(paramData == null)
			{
				return;
			}
			int itemIdx = LevelHightlightIndex();
			Debug.Log("LevelHightlightIndex:"+itemIdx);
			// Only rows that have a record (0 to 2) respond, so the back row ignores the axis.
			if (itemIdx < m_DataRecord.Length)
			{
				if (paramData.horizontal < 0)
				{
					Debug.Log("left");
					int nextRecord = m_DataRecord [itemIdx] - 1;
					UpdateItemChild(itemIdx,nextRecord);
				}
				else if (paramData.horizontal > 0)
				{
					Debug.Log("right");
					int nextRecord = m_DataRecord [itemIdx] + 1;
					UpdateItemChild(itemIdx,nextRecord);
				}
				else 
				{
                    Debug.Log("== 0");
				}
			}
		}

		/// <summary>
		/// Pointer path: child index 0 (the first image, the left arrow) steps down, and any other
		/// index steps up.
		/// </summary>
		public override void UpdateItemChildWithIndex (int childIdx)
		{
			int itemIdx = LevelHightlightIndex();
			int nextRecord = (childIdx == 0) ? m_DataRecord [itemIdx] - 1 : m_DataRecord [itemIdx] + 1;
			UpdateItemChild(itemIdx, nextRecord);
		}

		/// <summary>
		/// Each branch applies a value only when it is in range and differs from the stored one.
		/// Pressing again at either end, or choosing the current value, does nothing and plays no
		/// sound.
		/// </summary>
		private void UpdateItemChild(int itemIdx, int record)
		{
			if (itemIdx > 2)
			{
				return;
			}

			var childTransform = TextItemList[itemIdx].GetComponent<RectTransform>().Find("Child");
			if (itemIdx == 0)
			{
				if (record >= 0 && record < TInternationalization.LanguageList.Count && m_DataRecord[itemIdx] != record)
				{
					m_DataRecord [itemIdx] = record;
					TMonoSingleton<TUIManager>.instance.gameOptionSet.gameLanguage = record;
					// When ApplyLanguage reports true, the whole page is redrawn in the new
					// language before the selector itself is redrawn.
					if (TMonoSingleton<TUIManager>.instance.gameOptionSet.ApplyLanguage(false))
					{
						m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
						RefreshInterface ();
					}
					InitItem1Child(childTransform, record);	
					TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
				}
			}
			else if (itemIdx == 1)
			{
				if (record >= 0 && record <= 1 && m_DataRecord[itemIdx] != record)
				{
					m_DataRecord [itemIdx] = record;
					// Record 0 means hints are enabled, the inverse of the mapping in
					// InitDataRecord.
					TMonoSingleton<TUIManager>.instance.gameOptionSet.enableObjectHints = (record == 0);
					InitItem2Child(childTransform, record);
					TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
				}
			}
			else if (itemIdx == 2)
			{
				// With no joystick the value is forced to 0. For example, pressing right from 0
				// gives 1, which becomes 0, equals the stored value and is ignored.
				if (!TPrefabSingleton<TInputManager>.instance.detectJoystickConnected())
				{
					record = 0;
				}
				
				if (itemIdx == 2 && record >= 0 && record <= 1 && m_DataRecord[itemIdx] != record)
				{
					m_DataRecord [itemIdx] = record;
					TMonoSingleton<TUIManager>.instance.gameOptionSet.inputType = record;
					InitItem5Child(childTransform, record);
					TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
				}
			}
		}

		/// <summary>
		/// Returns the index of the first row whose GameObject name matches, or int.MaxValue when
		/// none does. That value never equals the back row's index 3.
		/// </summary>
		private int TriggleIndex(string itemName)
		{
			for (var i = 0; i < TextItemList.Length; i++)
			{
				if (itemName.Equals(TextItemList[i].gameObject.name))
				{
					return i;
				}
			}

			return int.MaxValue;
		}
        
        /// <summary>
        /// Only the back row reacts to a trigger; the other rows change through the axis or pointer
        /// clicks.
        /// </summary>
        protected override void TriggerAction (string parentName, string aname)
		{
			int item = TriggleIndex(aname);
			if (item == 3)
			{
				Back ();
			}
		}

		private void InitDataRecord ()
		{
			m_DataRecord[0] = TMonoSingleton<TUIManager>.instance.gameOptionSet.gameLanguage;
			// true becomes 0 (the On label) and false becomes 1 (Off).
			m_DataRecord[1] = TMonoSingleton<TUIManager>.instance.gameOptionSet.enableObjectHints?0:1;
			m_DataRecord[2] = TMonoSingleton<TUIManager>.instance.gameOptionSet.inputType;
		}

		/// <summary>
		/// Interact is forwarded to the base only in joystick mode.
		/// </summary>
		private void UIInteractAction (TGameObjEvent param)
		{
			if(TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				return;
			}
			base.UIInteractAction(param);
		}

		/// <summary>
		/// The return button counts only in joystick mode, and only on press: it plays the back
		/// sound, then calls Back.
		/// </summary>
		private void UIReturnAction (TGameObjEvent param)
		{
			if(TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				return;
			}
			var paramData = param as UIReturnButtonEvent;
			if(paramData == null)
			{
				return;
			}
			if (paramData.isButtonDown)
			{
				PlayBackSound();
				Back();
			}
		}

		/// <summary>
		/// Escape is handled only outside joystick mode, the reverse of UIReturnAction, so one
		/// press never runs Back through both handlers.
		/// </summary>
		private void UIEscapeAction (TGameObjEvent param)
		{
			if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
			{
				return;
			}
			var paramData = param as UIEscapeButtonEvent;
			if (paramData == null)
			{
				return;
			}
			if (paramData.isButtonDown)
			{
				PlayBackSound();
				Back();
			}
		}

		/// <summary>
		/// On disconnect, the input row falls back to mouse/keyboard and the controller label turns
		/// grey. On reconnect, only the label colour comes back, and the selection stays as it is.
		/// </summary>
		private void JoystickConnected(TGameObjEvent param)
		{
			var paramData = param as JoystickConnectedEvent;
			if (paramData == null)
			{
				return;
			}

			if (!paramData.joystickConnected)
			{
				UpdateItemChild(2,0);
				MenuItem3TextList[1].color = Color.grey;
			}
			else
			{
				MenuItem3TextList[1].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
			}
		}
        
		/// <summary>
		/// Listeners exist only while the page is active. On each activation the records are
		/// reloaded from the option set and the page is redrawn before the first row is optionally
		/// highlighted.
		/// </summary>
		public override void SetLevelActive (bool isActive, bool highlightFirstItem)
		{
			if (m_DataRecord == null)
			{
				Init();
			}
			if (isActive)
			{
				RegisterLevelListener();
				InitDataRecord ();
				RefreshInterface ();
				if (highlightFirstItem)
				{
					HightFirstItem();
				}
			}
			else
			{
				UnRegisterLevelListener();
			}
			gameObject.SetActive (isActive);
		}

		/// <summary>
		/// Every pair added here has a matching removal in UnRegisterLevelListener, so a new
		/// handler has to be added to both methods.
		/// </summary>
		void RegisterLevelListener()
		{
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton,UIReturnAction);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_JoystickConnected, JoystickConnected);
        }

		void UnRegisterLevelListener()
		{
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_ReturnButton,UIReturnAction);
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_JoystickConnected, JoystickConnected);
		}
    }
}
