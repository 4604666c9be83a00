/*
 * Drives a five-row title menu (continue, new game, levels, options, quit) whose rows are the Text
 * components under this object, localized from the UI manager's language. Start caches the rows
 * and lays them out. SetLevelActive adds joystick-axis and interact listeners while the menu is
 * shown, removes them on hide, and rebuilds the rows if the language changed in between. The base
 * level calls TriggerAction with the chosen item's name, which maps back to a row index. Continue
 * sends a scene-load request at once, while new game and quit first open a confirmation alert.
 */
using Assets.Scripts.Sound;
using UnityEngine;
using UnityEngine.UI;
using TInternationalization = Assets.Scripts.Common.TInternationalization;

namespace Assets.Scripts.Common
{
    public class TLevelEntranceAndContinue : TLevel
    {
        //the second child item of the menu, when the first child is active
        private GameObject m_ChildItmeMenu2;
        private Text[] m_TextItemList;

        private readonly LoadSceneEvent
            m_LoadSceneEvent;

        //Language transform
        private int m_SystemLanguage;

        /// <summary>
        /// Row i takes its text from entry i, so the child Text components must follow this order
        /// and number no more than five. Their index also decides the action in TriggerAction.
        /// </summary>
        private readonly System.Collections.Generic.List<string[]>
            m_InternationalizationText =
                new System.Collections.Generic.List<string[]>
                {
                    TInternationalization.Continue,
                    TInternationalization.New,
                    TInternationalization.Levels,
                    TInternationalization.Options,
                    TInternationalization.Quit,
                };


        public TLevelEntranceAndContinue()
        {
            // One load event is reused for every request; only its scene name changes before
            // sending.
            m_LoadSceneEvent = new LoadSceneEvent();
        }

        // Use this for initialization
        private void Start()
        {
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
            Debug.Log("systemLanguage:" + m_SystemLanguage);

            base.Start();

            // Row order comes from the hierarchy order returned by GetComponentsInChildren; until
            // this assignment runs, RefreshInterface returns without doing anything.
            m_TextItemList = gameObject.transform.GetComponentsInChildren<Text>();
            RefreshInterface();
        }

        private void RefreshInterface()
        {
            if (m_TextItemList == null)
                return;
            for (int i = 0; i < m_TextItemList.Length; i++)
            {
                if (i != 0)
                {
                    RectTransform preTransform =
                        m_TextItemList[i - 1].GetComponent<RectTransform>();
                    // Each row after the first is placed one line spacing below the previous one,
                    // with x reset to 0. A spacing of 150 and a first row at y 0 put the rows at
                    // 0, -150, -300, -450 and -600.
                    m_TextItemList[i].GetComponent<RectTransform>().anchoredPosition =
                        new Vector2(0,
                            preTransform.anchoredPosition.y -
                            TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));
                }

                m_TextItemList[i].text = m_InternationalizationText[i][m_SystemLanguage];
                m_TextItemList[i].fontSize =
                    TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                m_TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
                // Width is cell width times character count, so a cell width of 30 and an
                // eight-letter label give 240 units. Height equals the line spacing.
                m_TextItemList[i].GetComponent<RectTransform>().sizeDelta =
                    new Vector2(
                        TMonoSingleton<TUIManager>.instance.menuManager.GetCellWidth(m_SystemLanguage) *
                        m_TextItemList[i].text.Length,
                        TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));
            }
        }


        private void UIDelayJoystickAxisAction(TGameObjEvent param)
        {
            // Only joystick input reaches the base handler; other input types are dropped.
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }

            base.UIDelayJoystickAxisAction(param);
        }

        private void UIInteractAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;
            base.UIInteractAction(param);
        }

        /// <summary>
        /// Matches by object name and returns int.MaxValue when nothing matches; no branch in
        /// TriggerAction accepts that value, so the trigger does nothing.
        /// </summary>
        private int TriggleIndex(string itemName)
        {
            for (int i = 0; i < m_TextItemList.Length; i++)
            {
                if (itemName.Equals(m_TextItemList[i].gameObject.name))
                {
                    return i;
                }
            }
            return int.MaxValue;
        }

        private void NewGame()
        {
            // Starting a new game only opens the alert level, set to return to the entrance, with
            // the load-new-game action. Loading happens there on confirmation.
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true,
                TLevelAlert.BackType.Entrance, TLevelAlert.ActionType.LoadNewGame, false);
        }


        private void ContinueGame()
        {
            // Continue is requested with the fixed scene name "Continue" instead of one from the
            // scene list.
            m_LoadSceneEvent.sceneName = "Continue";
            Debug.Log("Continue sceneName:" + m_LoadSceneEvent.sceneName);
            TMonoSingleton<TEventManager>.instance.SendEvent(m_LoadSceneEvent);
            // Menu music is stopped through its sound key after the load request is sent.
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.WwiseStopMusMenutKey);
        }

        private void Settings()
        {
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, true);
        }

        private void SelectLevel()
        {
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelCheckpointActive(true, false);
        }

        private static void QuitApplication()
        {
            // Quitting opens the same alert level with the quit-to-desktop action, not an
            // immediate exit.
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true,
                TLevelAlert.BackType.Entrance, TLevelAlert.ActionType.QuitToDesktop, false);
        }


        protected override void TriggerAction(string parentName, string aname)
        {
            // Triggers are ignored while this menu is hidden.
            if (!gameObject.activeSelf)
                return;
            Debug.Log("trigger:" + parentName + "," + aname + ":" + gameObject.activeSelf);
            // Index 0 is Continue and index 2 is Levels, so the mapping shifts if the child order
            // or the text list changes.
            if (TriggleIndex(aname) == 0)
                ContinueGame();
            else if (TriggleIndex(aname) == 1)
                NewGame();
            else if (TriggleIndex(aname) == 2)
                SelectLevel();
            else if (TriggleIndex(aname) == 3)
                Settings();
            else if (TriggleIndex(aname) == 4)
                QuitApplication();
        }


        public override void SetLevelActive(bool isActive, bool highlightFirstItem = false)
        {
            if (isActive)
            {
                RegisterLevelListener();

                //when language is changed update the menu 
                if (m_SystemLanguage != TMonoSingleton<TUIManager>.instance.SystemLanguage)
                {
                    m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
                    RefreshInterface();
                    if (highlightFirstItem)
                        HightFirstItem();
                }
            }
            else
            {
                UnRegisterLevelListener();
            }
            gameObject.SetActive(isActive);
        }

        private void RegisterLevelListener()
        {
            // Runs on every show and is paired with UnRegisterLevelListener on hide, so the menu
            // receives input events only while active.
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(
                TGameObjEventType.EventType_UI_DelayJoystickAxis, new GameObjEventHandler(UIDelayJoystickAxisAction));
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(
                TGameObjEventType.EventType_UI_InteractButton, new GameObjEventHandler(UIInteractAction));
        }


        //when menu is hide cancel listener
        private void UnRegisterLevelListener()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(
                TGameObjEventType.EventType_UI_DelayJoystickAxis, new GameObjEventHandler(UIDelayJoystickAxisAction));
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(
                TGameObjEventType.EventType_UI_InteractButton, new GameObjEventHandler(UIInteractAction));
        }
    }
}
