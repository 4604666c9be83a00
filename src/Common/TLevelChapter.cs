/*
 * Drives the in-game chapter pause menu: its Text children get localized labels, are stacked
 * vertically, and each one either resumes play, opens the settings panel or raises a confirmation
 * alert. A clicked item's name is turned into its position among the Text children. That position
 * picks both its label from the constructor's list and its action in TriggerAction, so hierarchy
 * order, label order and switch order must agree. SetLevelActive attaches input listeners for the
 * current input type when the menu is shown and removes them when it is hidden. It relabels the
 * items only when the language has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
    public class TLevelChapter : TLevel
    {
        private GameObject m_ChildItmeMenu2;
        private Text[] m_TextItemList;
        private readonly LoadSceneEvent m_LoadSceneEvent;
        /// <summary>
        /// Localized label arrays in menu order; each inner array is indexed by the language
        /// number, and entry i labels the i-th Text child.
        /// </summary>
        private readonly List<string[]> m_InternationalizationText;
        /// <summary>
        /// Language the labels were last built for; SetLevelActive compares it with the current
        /// language to skip relabelling when nothing changed.
        /// </summary>
        private int m_SystemLanguage;

        public TLevelChapter()
        {
            m_LoadSceneEvent = new LoadSceneEvent();
            // The order here must match both the Text children's hierarchy order and the cases in
            // TriggerAction, from 0 Resume through 5 Quit.
            List<string[]> temp = new List<string[]>();
            temp.Add(TInternationalization.Resume);
            temp.Add(TInternationalization.LoadCheckpoint);
            temp.Add(TInternationalization.RestartChapter);
            temp.Add(TInternationalization.Options);
            temp.Add(TInternationalization.BackToMenu);
            temp.Add(TInternationalization.Quit);
            this.m_InternationalizationText = temp;
        }

        void Start()
        {
            // The language is cached before the texts are gathered, so RefreshInterface and the
            // later check in SetLevelActive start from the same value.
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
            Debug.Log("systemLanguage:" + m_SystemLanguage);
            base.Start();
            // GetComponentsInChildren returns the Text components in hierarchy order, which fixes
            // each item's index for both its label and its action.
            m_TextItemList = gameObject.transform.GetComponentsInChildren<Text>();
            RefreshInterface();
        }

        /// <summary>
        /// Ignores the language and always gives 150 units between item rows.
        /// </summary>
        private float GetLineSpacing(int systemLanguage)
        {
            return 150f;
        }

        private void RefreshInterface()
        {
            // Before Start has gathered the texts there is nothing to lay out.
            if (this.m_TextItemList == null)
            {
                return;
            }
            for (int i = 0; i < this.m_TextItemList.Length; i++)
            {
                // The first item keeps its authored position; each later one is set to x 0, 150
                // units below the one before, so with the first at y 0 the rest land at -150, -300
                // and so on down to -750 for the sixth.
                if (i!=0)
                {
                    RectTransform preMenuItem = this.m_TextItemList[i - 1].GetComponent<RectTransform>();
       			    m_TextItemList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, preMenuItem.anchoredPosition.y - GetLineSpacing(m_SystemLanguage));
                }
                // Picks this item's label for the cached language; the label list needs an entry
                // for every Text child.
                this.m_TextItemList[i].text = m_InternationalizationText[i][m_SystemLanguage];
                this.m_TextItemList[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                this.m_TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
                // Width grows with the label length: a 6-character label with a cell width of 40
                // gets a 240-wide rect, and the height is the menu manager's line spacing for the
                // language.
                m_TextItemList[i].GetComponent<RectTransform>().sizeDelta=new Vector2(m_TextItemList[i].text.Length*TMonoSingleton<TUIManager>.instance.menuManager.GetCellWidth(TMonoSingleton<TUIManager>.instance.SystemLanguage),TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));

		    }
	    }
		
	    /// <summary>
	    /// Registered as an event listener and passes the event unchanged to the base handler.
	    /// </summary>
	    private void UIDelayJoystickAxisAction(TGameObjEvent param)
	    {
            base.UIDelayJoystickAxisAction(param);
	    }
		
	    private void UIInteractAction(TGameObjEvent param)
	    {
            base.UIInteractAction(param);
		}

	    private void UIEscapeAction(TGameObjEvent param)
	    {
		    // Keyboard path: acts only on the press, playing the back sound and closing the menu;
		    // UIReturnAction does the same for joysticks.
		    UIEscapeButtonEvent escapeButtonEvent = param as UIEscapeButtonEvent;
		    if (escapeButtonEvent == null)
		    {
			    return;
		    }

		    if (escapeButtonEvent.isButtonDown)
		    {
                PlayBackSound();
			    TMonoSingleton<TUIManager>.instance.menuManager.HideMenu();
		    }
	    }

		
	    private void UIReturnAction(TGameObjEvent param)
	    {
		    UIReturnButtonEvent returnButtonEvent = param as UIReturnButtonEvent;
		    if (returnButtonEvent == null)
		    {
			    return;
		    }

		    if (returnButtonEvent.isButtonDown)
		    {
                PlayBackSound();
			    TMonoSingleton<TUIManager>.instance.menuManager.HideMenu();
		    }
	    }

        /// <summary>
        /// Compares each Text child's GameObject name exactly; when none matches it returns
        /// int.MaxValue, which no case in TriggerAction handles, so the trigger is ignored.
        /// </summary>
        private int TriggleIndex(string itemName)
        {
            for (int i = 0; i < this.m_TextItemList.Length; i++)
            {
                if (itemName.Equals(this.m_TextItemList[i].gameObject.name))
                {
                    return i;
                }
            }
            return int.MaxValue;
        }

        private void Resume()
        {
            // Unpauses first, then hides the menu and turns this level off.
            AppPauseUtil.PauseGame(false, false, true);
			TMonoSingleton<TUIManager>.instance.menuManager.HideMenu();
			TMonoSingleton<TUIManager>.instance.menuManager.SetLevelChapterActive(false, false);
        }
        /// <summary>
        /// Restart, load checkpoint and back-to-menu do nothing themselves; each opens a
        /// confirmation alert tagged with the chapter menu as its back target and the action to
        /// carry out.
        /// </summary>
        private void RestartChapater()
        {
            Debug.Log("RestartChapater");
			TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true, TLevelAlert.BackType.Chapter, TLevelAlert.ActionType.RestartChapter);
        }
        private void LoadCheckPoint()
        {
            Debug.Log("LoadCheckPoint");
			TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true, TLevelAlert.BackType.Chapter, TLevelAlert.ActionType.OverwriteCheckpoint);
        }
        private void Options()
        {
            Debug.Log("Options");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, true);
        }
        private void BackToMenu()
        {
            Debug.Log("BackToMenu");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true, TLevelAlert.BackType.Chapter, TLevelAlert.ActionType.BackToMenu);
        }

        private void QuitApplication()
        {
			// Quitting also goes through the confirmation alert, with the discard action.
			TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true, TLevelAlert.BackType.Chapter, TLevelAlert.ActionType.QuitAndDiscard);
        }

        protected override void TriggerAction(string parentName, string aname)
        {
            // Clicks that arrive while the menu is hidden are dropped.
            if (!gameObject.activeSelf)
            {
                return;
            }
            Debug.Log("trigger:" + parentName + "," + aname+":"+gameObject.activeSelf);
            switch (TriggleIndex(aname))
            {
                case 0:
                    Resume();
                    break;
                case 1:
                    LoadCheckPoint();
                    break;
                case 2:
                    RestartChapater();
                    break;
                case 3:
                    Options();
                    break;
                case 4:
                    BackToMenu();
                    break;
                case 5:
                    QuitApplication();
                    break;
                default:
                    break;
            }
        }

        public override void SetLevelActive(bool isActive, bool highlightFirstItem)
        {
            if (isActive)
            {
                // The object is shown before the listeners are registered and the labels
                // refreshed.
                gameObject.SetActive(isActive);
                //判断语言是否发生该改变
                RegisterLevelListener();
                
                if (m_SystemLanguage != TMonoSingleton<TUIManager>.instance.SystemLanguage)
                {
                    m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
                    RefreshInterface();
                
                }
                if(highlightFirstItem)
                {
                    HightFirstItem();
                }
            }
            else
            {
                // Listeners are removed before the object is hidden; the set removed follows the
                // current input type, mirroring RegisterLevelListener.
                UnRegisterLevelListener();
                this.gameObject.SetActive(isActive);
            }
        }
	
	    private void RegisterLevelListener()
	    {
		    // A joystick gets the axis, interact and return listeners; any other input type gets
		    // only the escape listener.
		    if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
		    {
			    TMonoSingleton<TEventManager>.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
			    TMonoSingleton<TEventManager>.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
			    TMonoSingleton<TEventManager> .GetInstance ().RegisterEventListener (TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
		    }
		    else
		    {
			    TMonoSingleton<TEventManager> .GetInstance ().RegisterEventListener (TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
		    }
	    }
	
	    private void UnRegisterLevelListener()
	    {
		    if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
		    {
			    TMonoSingleton<TEventManager> .GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
			    TMonoSingleton<TEventManager> .GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
                TMonoSingleton<TEventManager> .GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
		    }
		    else
		    {
			    TMonoSingleton<TEventManager> .GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
		    }
	    }
        }
}
