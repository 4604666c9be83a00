/*
 * Drives the video settings page. Five text rows (resolution, display mode, vsync, brightness,
 * back) are laid out, labelled in the current language and given option widgets under each row's
 * "Child" node. m_DataRecord mirrors the game option object as small integers. InitDataRecord
 * fills it on Start and on each SetLevelActive(true), and RefreshInterface then redraws every row
 * from it. Joystick axis events and clicks on child widgets both lead into UpdateItemChild, which
 * changes one record, writes the matching option, redraws that row and plays the select sound.
 * Back is reached by the fifth row, the return button or escape; it returns to the settings level
 * and saves the options.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Common
{
	public class TLevelVideo : TLevel
	{
		/// <summary>
		/// Row texts in display order. Row i takes label i of m_InternationalizationText, so at
		/// most five rows can be labelled, and index 4 is treated as the back row.
		/// </summary>
		public Text[] TextItemList;

		/// <summary>
		/// One translation array per row, indexed by system language, in the same order as
		/// TextItemList.
		/// </summary>
		private readonly List<string[]> m_InternationalizationText;

		private int m_SystemLanguage;

		/// <summary>
		/// Per-row state: [0] is the resolution index within the list for the current display mode,
		/// [1] is 0 for windowed or 1 for fullscreen, [2] is 0 for vsync on or 1 for off, and [3]
		/// is brightness from 0 to 10.
		/// </summary>
		private int[] m_DataRecord;

		public TLevelVideo()
		{
			List<string[]> list = new List<string[]>();
			list.Add(TInternationalization.Resolution);
			list.Add(TInternationalization.DisplayMode);
			list.Add(TInternationalization.Vsync);
			list.Add(TInternationalization.Brightness);
			list.Add(TInternationalization.Back);
			this.m_InternationalizationText = list;
		}

		private void Awake()
		{
			// Allocated here so the four slots exist before InitDataRecord writes them.
			this.m_DataRecord = new int[4];
		}

		private void Start()
		{
			this.m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
			// Records must be filled before RefreshInterface reads them.
			this.InitDataRecord();
			base.Start();
			this.RefreshInterface();
		}

		private float GetLineSpacing(int systemLanguage)
		{
			// Returns the same spacing for every language.
			return 180f;
		}

		private void RefreshInterface()
		{
			if (this.TextItemList == null)
			{
				return;
			}
			// Rows stack downward: each row is placed one spacing below the previous one, and the
			// previous row's height is set to that spacing. With row 0 at y = 0, rows 1 and 2 land
			// at -180 and -360.
			for (int i = 0; i < this.TextItemList.Length; i++)
			{
				if (i != 0)
				{
					RectTransform component = this.TextItemList[i - 1].GetComponent<RectTransform>();
					this.TextItemList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, component.anchoredPosition.y - this.GetLineSpacing(this.m_SystemLanguage));
					component.sizeDelta = new Vector2(component.sizeDelta.x, this.GetLineSpacing(this.m_SystemLanguage));
				}
				this.TextItemList[i].text = this.m_InternationalizationText[i][this.m_SystemLanguage];
				this.TextItemList[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(this.m_SystemLanguage);
				this.TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(this.m_SystemLanguage);
				TMenuItem menuItem = this.TextItemList[i].GetComponent<TMenuItem>();
				// Hold is turned off on every row except the last one.
				if (menuItem != null && i != this.TextItemList.Length - 1)
				{
					menuItem.holdEnabled = false;
				}
				Transform transform = this.TextItemList[i].GetComponent<RectTransform>().Find("Child");
				if (!(transform == null))
				{
					if (i == 0)
					{
						string value = null;
						bool highlightLeft = false;
						bool highlightRight = false;
						// Record 1 picks which resolution list row 0 indexes: 0 uses the windowed
						// list, and any other value uses the fullscreen list.
						Resolution[] array = (this.m_DataRecord[1] == 0) ? TMonoSingleton<TUIManager>.instance.gameOptionSet.windowResolutions : TMonoSingleton<TUIManager>.instance.gameOptionSet.fullscreenResolutions;
						if (this.m_DataRecord[1] == 0)
						{
							if (this.m_DataRecord[0] < array.Length)
							{
								Resolution resolution = TMonoSingleton<TUIManager>.instance.gameOptionSet.windowResolutions[this.m_DataRecord[0]];
								// Redrawing writes the shown index back into the option for the
								// active mode.
								TMonoSingleton<TUIManager>.instance.gameOptionSet.windowResIndex = this.m_DataRecord[0];
								value = string.Concat(new object[]
								{
									resolution.width,
									" * ",
									resolution.height
								});
							}
						}
						else if (this.m_DataRecord[0] < array.Length)
						{
							Resolution resolution2 = TMonoSingleton<TUIManager>.instance.gameOptionSet.fullscreenResolutions[this.m_DataRecord[0]];
							TMonoSingleton<TUIManager>.instance.gameOptionSet.fullscreenResIndex = this.m_DataRecord[0];
							value = string.Concat(new object[]
							{
								resolution2.width,
								" * ",
								resolution2.height
							});
						}
						// An index past the end of the list leaves value empty, so a fixed
						// placeholder text is shown instead.
						if (string.IsNullOrEmpty(value))
						{
							value = "分比例不存在";
						}
						// An arrow lights only where a step is possible. With three resolutions
						// and index 2, the left arrow lights and the right one stays dark.
						highlightLeft = (this.m_DataRecord[0] > 0);
						highlightRight = (this.m_DataRecord[0] < array.Length - 1);
						this.InitItem1Child(transform, value, highlightLeft, highlightRight);
					}
					else if (i == 1)
					{
						this.InitItem2Child(transform, this.m_DataRecord[1]);
					}
					else if (i == 2)
					{
						this.InitItem4Child(transform, this.m_DataRecord[2]);
					}
					else if (i == 3)
					{
						this.InitItem5Child(transform, this.m_DataRecord[3]);
					}
				}
			}
		}

		private void SetCommonText(Text text)
		{
			text.fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(this.m_SystemLanguage);
			text.font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(this.m_SystemLanguage);
		}

		private void InitItem1Child(Transform childTransform, string value, bool highlightLeft = false, bool highlightRight = false)
		{
			// Both arrows are reset to black first, so an arrow stays dark unless its flag is set.
			// Highlighting happens only when exactly two images are found.
			Image[] componentsInChildren = childTransform.GetComponentsInChildren<Image>();
			Image[] array = componentsInChildren;
			for (int i = 0; i < array.Length; i++)
			{
				Image image = array[i];
				image.color = Color.black;
			}
			if (componentsInChildren.Length == 2)
			{
				if (highlightLeft)
				{
					componentsInChildren[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				}
				if (highlightRight)
				{
					componentsInChildren[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				}
			}
			Text component = childTransform.Find("Text").GetComponent<Text>();
			component.text = value;
			component.color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
			this.SetCommonText(component);
		}

		/// <summary>
		/// The texts are rewritten only when exactly two are found. The selected one (0 left, 1
		/// right) gets the highlight colour and the other gets the common colour.
		/// </summary>
		private void InitItem2Child(Transform childTransform, int idx)
		{
			Text[] componentsInChildren = childTransform.GetComponentsInChildren<Text>();
			if (componentsInChildren.Length == 2)
			{
				componentsInChildren[0].text = TInternationalization.Windowed[this.m_SystemLanguage];
				componentsInChildren[1].text = TInternationalization.Fullscreen[this.m_SystemLanguage];
				this.SetCommonText(componentsInChildren[0]);
				this.SetCommonText(componentsInChildren[1]);
				if (idx == 0)
				{
					componentsInChildren[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
					componentsInChildren[1].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
				}
				else
				{
					componentsInChildren[0].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
					componentsInChildren[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				}
			}
		}

		private void InitItem4Child(Transform childTransform, int idx)
		{
			Text[] componentsInChildren = childTransform.GetComponentsInChildren<Text>();
			if (componentsInChildren.Length == 2)
			{
				// Index 0 is On, matching InitDataRecord, which stores 0 when vsync is enabled.
				componentsInChildren[0].text = TInternationalization.On[this.m_SystemLanguage];
				componentsInChildren[1].text = TInternationalization.Off[this.m_SystemLanguage];
				this.SetCommonText(componentsInChildren[0]);
				this.SetCommonText(componentsInChildren[1]);
				if (idx == 0)
				{
					componentsInChildren[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
					componentsInChildren[1].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
				}
				else
				{
					componentsInChildren[0].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
					componentsInChildren[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				}
			}
		}

		private void InitItem5Child(Transform childTransform, int idx)
		{
			Text component = childTransform.Find("ReferenceImage/Text").GetComponent<Text>();
			component.text = TInternationalization.BrightnessHint[this.m_SystemLanguage];
			component.font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(this.m_SystemLanguage);
			component.fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(this.m_SystemLanguage);
			component.color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
			TLevelImageItem[] componentsInChildren = childTransform.GetComponentsInChildren<TLevelImageItem>();
			// Segments below idx light up, so brightness 3 lights segments 0, 1 and 2. Since idx
			// is at most 10, only the first ten children can be lit this way.
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (i < idx)
				{
					componentsInChildren[i].GetComponent<Image>().color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
				}
				else
				{
					componentsInChildren[i].GetComponent<Image>().color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
				}
			}
			// When all twelve children are present, 10 and 11 act as the step-down and step-up
			// arrows. Each turns black at its own end of the range, 0 or 10.
			if (componentsInChildren.Length == 12)
			{
				componentsInChildren[10].GetComponent<Image>().color = ((idx != 0) ? TMonoSingleton<TUIManager>.instance.menuManager.highlightColor : Color.black);
				componentsInChildren[11].GetComponent<Image>().color = ((idx != 10) ? TMonoSingleton<TUIManager>.instance.menuManager.highlightColor : Color.black);
			}
		}

		private void Back()
		{
			Debug.Log("Back");
			TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, false);
			// Options are saved on every exit from the page.
			TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
		}

		private void UIDelayJoystickAxisAction(TGameObjEvent param)
		{
			// Axis steps are handled only for joystick input.
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				return;
			}
			base.UIDelayJoystickAxisAction(param);
			UIDelayJoystickAxisEvent uIDelayJoystickAxisEvent = param as UIDelayJoystickAxisEvent;
			if (uIDelayJoystickAxisEvent == null)
			{
				return;
			}
			// The highlighted row picks which record to step. The back row and any index beyond it
			// have no record.
			int idx = this.LevelHightlightIndex();
			Debug.Log("LevelHightlightIndex:" + idx);
			if (idx >= this.m_DataRecord.Length)
			{
				return;
			}
			if (uIDelayJoystickAxisEvent.horizontal < 0f)
			{
				int idx2 = this.m_DataRecord[idx] - 1;
				// Every row shares this 0..10 window. UpdateItemChild narrows it further for the
				// two-choice rows, and UpdateScreenResolution checks it against the length of the
				// resolution list.
				if (idx2 >= 0 && idx2 < 11)
				{
					this.UpdateItemChild(idx, idx2);
				}
			}
			else if (uIDelayJoystickAxisEvent.horizontal > 0f)
			{
				int idx2 = this.m_DataRecord[idx] + 1;
				if (idx2 >= 0 && idx2 < 11)
				{
					this.UpdateItemChild(idx, idx2);
				}
			}
			else
			{
				Debug.Log("== 0");
			}
		}

		/// <summary>
		/// Maps a click on a child widget of the highlighted row to a new record.
		/// </summary>
		public override void UpdateItemChildWithIndex(int childIdx)
		{
			int itemIdx = this.LevelHightlightIndex();
			if (itemIdx == 0)
			{
				if (childIdx == 0)
				{
					Debug.Log("left");
					// Row 0 steps relative to the current resolution index: child 0 is the left
					// arrow, and any other child is the right arrow.
					int idx = this.m_DataRecord[0] - 1;
					this.UpdateItemChild(itemIdx, idx);
				}
				else
				{
					Debug.Log("right");
					int idx2 = this.m_DataRecord[itemIdx] + 1;
					this.UpdateItemChild(itemIdx, idx2);
				}
			}
			else
			{
				// Brightness children map to record childIdx + 1. Segments 0 to 9 give brightness
				// 1 to 10, and children 10 and 11 give records 11 and 12, which UpdateItemChild
				// treats as step down and step up. Other rows pass the child index through
				// unchanged, so child 0 or 1 picks the choice.
				childIdx = ((itemIdx != 3) ? childIdx : (childIdx + 1));
				this.UpdateItemChild(itemIdx, childIdx);
			}
		}

		private void UpdateScreenResolution(Transform transObj, int index, bool fullscreen)
		{
			bool highlightLeft = false;
			bool highlightRight = false;
			Resolution[] array = (!fullscreen) ? TMonoSingleton<TUIManager>.instance.gameOptionSet.windowResolutions : TMonoSingleton<TUIManager>.instance.gameOptionSet.fullscreenResolutions;
			// Out-of-range indices leave everything untouched, which is what stops arrow steps at
			// either end of the list.
			if (index < 0 || index >= array.Length)
			{
				return;
			}
			this.m_DataRecord[0] = index;
			string value = string.Concat(new object[]
			{
				array[index].width,
				" * ",
				array[index].height
			});
			highlightLeft = (this.m_DataRecord[0] > 0);
			highlightRight = (this.m_DataRecord[0] < array.Length - 1);
			this.InitItem1Child(transObj, value, highlightLeft, highlightRight);
			if (fullscreen)
			{
				TMonoSingleton<TUIManager>.instance.gameOptionSet.fullscreenResIndex = index;
			}
			else
			{
				TMonoSingleton<TUIManager>.instance.gameOptionSet.windowResIndex = index;
			}
			// Applies the chosen size through the option object after the stored index is updated.
			TMonoSingleton<TUIManager>.instance.gameOptionSet.ScreenSize(array[index].width, array[index].height);
		}

		private void UpdateItemChild(int itemIdx, int record)
		{
			// Row 4 passes this check but matches no branch below, so it changes nothing.
			if (itemIdx > 4)
			{
				return;
			}
			Transform transObj = this.TextItemList[itemIdx].GetComponent<RectTransform>().Find("Child");
			if (itemIdx == 0)
			{
				// A nonzero record 1 means fullscreen, so the index is checked against the
				// fullscreen list.
				this.UpdateScreenResolution(transObj, record, this.m_DataRecord[1] != 0);
				TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
			}
			else if (itemIdx == 1)
			{
				// Only a real change of display mode acts; choosing the current mode again does
				// nothing and plays no sound.
				if (record >= 0 && record < 2 && this.m_DataRecord[itemIdx] != record)
				{
					TGameOptionSetting gameOptionSet = TMonoSingleton<TUIManager>.instance.gameOptionSet;
					this.m_DataRecord[itemIdx] = record;
					gameOptionSet.fullscreen = (record != 0);
					this.InitItem2Child(transObj, record);
					Transform transObj2 = this.TextItemList[0].GetComponent<RectTransform>().Find("Child");
					// Each mode keeps its own resolution index, so switching mode reloads row 0
					// from the new mode's stored index and applies it.
					this.m_DataRecord[0] = ((!gameOptionSet.fullscreen) ? gameOptionSet.windowResIndex : gameOptionSet.fullscreenResIndex);
					this.UpdateScreenResolution(transObj2, this.m_DataRecord[0], gameOptionSet.fullscreen);
					TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
				}
			}
			else if (itemIdx == 2)
			{
				if (record >= 0 && record < 2 && this.m_DataRecord[itemIdx] != record)
				{
					this.m_DataRecord[itemIdx] = record;
					// Record 0 means vsync on.
					TMonoSingleton<TUIManager>.instance.gameOptionSet.vSyncMode = (record == 0);
					this.InitItem4Child(transObj, record);
					TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
				}
			}
			else if (itemIdx == 3)
			{
				if (record >= 0 && record <= 10)
				{
					if (this.m_DataRecord[itemIdx] != record)
					{
						this.m_DataRecord[itemIdx] = record;
						TMonoSingleton<TUIManager>.instance.gameOptionSet.brightness = record;
						this.InitItem5Child(transObj, record);
						TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
					}
				}
				else if (record == 11)
				{
					if (this.m_DataRecord[itemIdx] > 0 && this.m_DataRecord[itemIdx] <= 10)
					{
						record = this.m_DataRecord[itemIdx] - 1;
						this.m_DataRecord[itemIdx] = record;
						TMonoSingleton<TUIManager>.instance.gameOptionSet.brightness = record;
						this.InitItem5Child(transObj, record);
						TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
					}
				}
				else if (record == 12 && this.m_DataRecord[itemIdx] >= 0 && this.m_DataRecord[itemIdx] < 10)
				{
					record = this.m_DataRecord[itemIdx] + 1;
					this.m_DataRecord[itemIdx] = record;
					TMonoSingleton<TUIManager>.instance.gameOptionSet.brightness = record;
					this.InitItem5Child(transObj, record);
					TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
				}
			}
		}

		/// <summary>
		/// Returns the row whose GameObject name equals itemName, or int.MaxValue when no row
		/// matches; no caller treats that value as a row.
		/// </summary>
		private int TriggleIndex(string itemName)
		{
			for (int i = 0; i < this.TextItemList.Length; i++)
			{
				if (itemName.Equals(this.TextItemList[i].gameObject.name))
				{
					return i;
				}
			}
			return 2147483647;
		}

		protected override void TriggerAction(string parentName, string aname)
		{
			int idx = this.TriggleIndex(aname);
			// Only the back row reacts to a trigger here. Changes on the other rows go through
			// UpdateItemChildWithIndex.
			if (idx == 4)
			{
				this.Back();
			}
		}

		private void UIInteractAction(TGameObjEvent param)
		{
			// Interact and return are handled only for joystick input, and escape only for other
			// input types, so each back path answers one kind of device.
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				return;
			}
			base.UIInteractAction(param);
		}

		private void UIReturnAction(TGameObjEvent param)
		{
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				return;
			}
			UIReturnButtonEvent uIReturnButtonEvent = param as UIReturnButtonEvent;
			if (uIReturnButtonEvent == null)
			{
				return;
			}
			// Acts on the press only, not on the release.
			if (uIReturnButtonEvent.isButtonDown)
			{
				this.PlayBackSound();
				this.Back();
			}
		}

		private void UIEscapeAction(TGameObjEvent param)
		{
			if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
			{
				return;
			}
			UIEscapeButtonEvent uIEscapeButtonEvent = param as UIEscapeButtonEvent;
			if (uIEscapeButtonEvent == null)
			{
				return;
			}
			if (uIEscapeButtonEvent.isButtonDown)
			{
				this.PlayBackSound();
				this.Back();
			}
		}

		private void InitDataRecord()
		{
			TGameOptionSetting gameOptionSet = TMonoSingleton<TUIManager>.instance.gameOptionSet;
			// Translates the option object into record values; the reverse mappings are in
			// UpdateItemChild.
			this.m_DataRecord[0] = (gameOptionSet.fullscreen ? gameOptionSet.fullscreenResIndex : gameOptionSet.windowResIndex);
			this.m_DataRecord[1] = ((!gameOptionSet.fullscreen) ? 0 : 1);
			this.m_DataRecord[2] = (gameOptionSet.vSyncMode ? 0 : 1);
			this.m_DataRecord[3] = gameOptionSet.brightness;
		}

		public override void SetLevelActive(bool isActive, bool highlightFirstItem)
		{
			if (isActive)
			{
				// Listeners are registered when the page is shown and removed when it is hidden,
				// so input events reach only the visible page.
				this.RegisterLevelListener();
				this.InitDataRecord();
				// The language is read again so that a change made elsewhere shows when the page
				// reopens.
				this.m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
				this.RefreshInterface();
				if (highlightFirstItem)
				{
					this.HightFirstItem();
				}
			}
			else
			{
				this.UnRegisterLevelListener();
			}
			base.gameObject.SetActive(isActive);
		}

		private void RegisterLevelListener()
		{
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, new GameObjEventHandler(this.UIDelayJoystickAxisAction));
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, new GameObjEventHandler(this.UIInteractAction));
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, new GameObjEventHandler(this.UIReturnAction));
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, new GameObjEventHandler(this.UIEscapeAction));
		}

		private void UnRegisterLevelListener()
		{
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, new GameObjEventHandler(this.UIDelayJoystickAxisAction));
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, new GameObjEventHandler(this.UIInteractAction));
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, new GameObjEventHandler(this.UIReturnAction));
			TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, new GameObjEventHandler(this.UIEscapeAction));
		}
	}
}
