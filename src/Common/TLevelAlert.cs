/*
 * A two-choice confirmation dialog, No then Yes, shown before a destructive or scene-changing menu
 * action. Callers open it with the four-argument SetLevelActive, which records the page to return
 * to and the action to run, registers input listeners, sets the localized title and preselects No
 * or Yes. Triggering item 0 returns to the recorded page, and any other trigger runs DoAction,
 * which resets options, loads a scene or quits depending on the action type. After an action that
 * loads or quits, m_DoActionFinished stays false, so DoAction ignores further confirmations and
 * both choices are disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Common
{
    public class TLevelAlert : TLevel
    {
        /// <summary>
        /// Shows the localized action question above the two choices and always uses the highlight
        /// colour.
        /// </summary>
        public Text TitleItem;
        /// <summary>
        /// Set in the inspector. Index 0 shows No and index 1 shows Yes, matching
        /// m_InternationalizationText. The preselection code acts only when there are exactly two
        /// entries.
        /// </summary>
        public Text[] TextItemList;

        /// <summary>
        /// The page that Back reopens. It is reset to None whenever the dialog is closed.
        /// </summary>
        private BackType m_BackType;
        /// <summary>
        /// Selects both the title text and what DoAction performs. It is None while the dialog is
        /// closed.
        /// </summary>
        private ActionType m_ActionType;
        /// <summary>
        /// A single slot holding the preselected choice: 1 for Yes, 0 for No.
        /// </summary>
        private int[] m_DataRecord;
        private bool m_Inited = false;
        /// <summary>
        /// Set false by the actions that hand control to a scene load or to quitting, and set true
        /// again each time the dialog is opened.
        /// </summary>
        private bool m_DoActionFinished = true;

        public enum ActionType
        {
            ResetToDefault  = 0,
            OverwriteCheckpoint,
            RestartChapter,
            BackToMenu,
            LoadNewGame,
            LoadNewLevel,
            QuitAndDiscard,
            QuitToDesktop,
            None,
        }
        /// <summary>
        /// Each value except None maps to one menu-manager call in Back.
        /// </summary>
        public enum BackType
        {
            Entrance = 0,
            Checkpoint,
            Settings,
            Video,
            Audio,
            GamePlay,
            Chapter,
            None,
        }        

        /// <summary>
        /// Indexed first by item position, then by the UI manager's SystemLanguage, to pick the
        /// label.
        /// </summary>
        private readonly List<string[]> m_InternationalizationText = new List<string[]>
        {            
            TInternationalization.No,
            TInternationalization.Yes,
        };

        #region Mono method
        /// <summary>
        /// Puts the dialog into its idle state. SetLevelActive also calls it when Awake has not run
        /// yet, which happens if the object has never been active.
        /// </summary>
        private void Init()
        {
            m_Inited = true;
            m_DataRecord = new int[1];
            m_BackType = BackType.None;
            m_ActionType = ActionType.None;
        }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Calls TLevel.Start first so the menu items and their callbacks exist, because the later
        /// highlight step works on those items.
        /// </summary>
        private void Start ()
        {
            base.Start();
            RefreshInterface();
        }
        #endregion
        
        #region Function
        /// <summary>
        /// Applies the language-dependent label, font, font size and box size to each choice,
        /// styles the title, then applies the title and preselection through InitItem1Child. Box
        /// width is cell width times character count, so a 3-character label with a cell width of
        /// 20 gets a box 60 wide. Box height is the language's line spacing.
        /// </summary>
        void RefreshInterface()
        {
            for (int i = 0; i < TextItemList.Length; ++i)
            {
                if(i == 0)
                    TextItemList[i].text = m_InternationalizationText[i][TMonoSingleton<TUIManager>.instance.SystemLanguage];
                else
                    TextItemList[i].text = m_InternationalizationText[i][TMonoSingleton<TUIManager>.instance.SystemLanguage];

                TextItemList[i].GetComponent<RectTransform>().sizeDelta
                     = new Vector2(TMonoSingleton<TUIManager>.instance.menuManager.GetCellWidth(TMonoSingleton<TUIManager>.instance.SystemLanguage) * TextItemList[i].text.Length, TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(TMonoSingleton<TUIManager>.instance.SystemLanguage));
                TextItemList[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(TMonoSingleton<TUIManager>.instance.SystemLanguage);
                TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(TMonoSingleton<TUIManager>.instance.SystemLanguage);
            }
            TitleItem.font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(TMonoSingleton<TUIManager>.instance.SystemLanguage);
            TitleItem.fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(TMonoSingleton<TUIManager>.instance.SystemLanguage);
            TitleItem.color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;

            InitItem1Child(m_DataRecord[0]);
        }

        /// <summary>
        /// Sets the title from m_ActionType, using the literal "None" for any unlisted value. It
        /// then gives the choice at idx the highlight colour and the other the common colour: idx 1
        /// preselects Yes and any other value selects No.
        /// </summary>
        void InitItem1Child(int idx)
        {
            switch (m_ActionType)
            {
                case ActionType.ResetToDefault:
                    TitleItem.text = TInternationalization.AlertResetToDefault[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                    break;
                case ActionType.OverwriteCheckpoint:                    
                    TitleItem.text = TInternationalization.AlertOverwriteCheckpoint[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                    break;
                case ActionType.RestartChapter:
                    TitleItem.text = TInternationalization.AlertRestartChapter[TMonoSingleton<TUIManager>.instance.SystemLanguage];                    
                    break;
                case ActionType.BackToMenu:                    
                    TitleItem.text = TInternationalization.AlertBackToMenu[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                    break;
                case ActionType.LoadNewLevel:
                    TitleItem.text = TInternationalization.AlertNewLevel[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                    break;
                case ActionType.LoadNewGame:
                    TitleItem.text = TInternationalization.AlertNewGame[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                    break;
                case ActionType.QuitAndDiscard:                  
                    TitleItem.text = TInternationalization.AlertQuitAndDiscard[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                    break;
                case ActionType.QuitToDesktop:
                    TitleItem.text = TInternationalization.AlertQuit[TMonoSingleton<TUIManager>.instance.SystemLanguage];
                    break;
                default:
                    TitleItem.text = "None";
                    break;
            }

            var childList = TextItemList;
            if (childList.Length == 2)
            {
                if (idx == 1)
                {
                    childList[0].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
                    childList[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;

                   // LevelHightlight works on the TMenuItem array, so this relies on the child
                   // TMenuItems being in the same order as TextItemList.
                   LevelHightlight(1);
                }
                else
                {
                    childList[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
                    childList[1].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;

                    LevelHightlight(0);
                }
            }
        }
        #endregion

        #region Action
        // back to level entrance 
        void Back()
        {
            // Reopens the page recorded in m_BackType and passes false for its
            // highlight-first-item argument. None, or any value without a branch, only logs an
            // error.
            Debug.Log("Back");

            if(m_BackType == BackType.Entrance)
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelEntranceActive(true, false);
            }
            else if(m_BackType == BackType.Checkpoint)
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelCheckpointActive(true, false);
            }
            else if (m_BackType == BackType.GamePlay)
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelGamePlayActive(true, false);
            }
            else if (m_BackType == BackType.Settings)
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, false);
            }
            else if (m_BackType == BackType.Audio)
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAudioActive(true, false);
            }
            else if (m_BackType == BackType.Video)
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelVideoActive(true, false);
            }
            else if (m_BackType == BackType.Chapter)
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelChapterActive(true, false);
            }
            else
            {
                Debug.LogError("backType is none");
            }
        }

        /// <summary>
        /// Maps an item's GameObject name to its position in TextItemList, returning int.MaxValue
        /// when no name matches.
        /// </summary>
        int TriggleIndex(string itemName)
        {
            for (int i = 0; i < TextItemList.Length; ++i)
            {
                if (itemName.Equals(TextItemList[i].gameObject.name))
                {
                    return i;
                }
            }
            return int.MaxValue;
        }

        /// <summary>
        /// Index 0 (No) goes back. Every other result, an unmatched name included, runs DoAction.
        /// </summary>
        protected override void TriggerAction(string parentName, string aname)
        {
            int idx = TriggleIndex(aname);

            if(idx == 0)
            {
                Back();
            }
            else
            {
                DoAction();                

                // If the action started a load or a quit, both choices are disabled so they cannot
                // fire again while the scene changes.
                if (!m_DoActionFinished)
                {
                    // Assumes each Text in TextItemList has a TMenuItem on the same GameObject.
                    TextItemList[0].GetComponent<TMenuItem>().itemEnabled = false;
                    TextItemList[1].GetComponent<TMenuItem>().itemEnabled = false;
                }
            }
        }

        /// <summary>
        /// Runs the confirmed action, returning early while an earlier load or quit is still
        /// pending. What each PauseGame argument means is defined by AppPauseUtil; the cases differ
        /// only in which arguments they pass.
        /// </summary>
        void DoAction()
        {
            if (!m_DoActionFinished)
                return;

            switch (m_ActionType)
            {
                // The only action that returns to the previous page afterwards. The flag stays
                // true, so the dialog can be used again.
                case ActionType.ResetToDefault:
                    Debug.Log("DO Reset To Default");
                    AppPauseUtil.PauseGame(false, false, true);

                    TMonoSingleton<TUIManager>.instance.gameOptionSet.ResetToDefault();
                    
                    Back();
                    break;

                case ActionType.OverwriteCheckpoint:                    
                    Debug.Log("DO Overwrite Checkpoint");
                    AppPauseUtil.PauseGame(false, true, true);
                    // Loads the scene and key names stored in the unlock header. If no header is
                    // found nothing loads, menu input stays on and the flag stays true.
                    var unlockHeaderData = TPrefabSingleton<TSceneDataManager>.instance.LoadUnlockHeaderData(TSceneDataManager.unlockHeaderName);
                    if (unlockHeaderData != null)
                    {
                        TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene(unlockHeaderData.curSceneName, 3f, unlockHeaderData.curKeyName, false);
                        TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled = false;
                        m_DoActionFinished = false;
                    }
                    break;

                case ActionType.RestartChapter:
                    Debug.Log("DO RestartChapter");
                    AppPauseUtil.PauseGame(false, true, true);

                    // Reloads the currently active scene by name, with an empty key.
                    TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene(SceneManager.GetActiveScene().name, 3f, string.Empty, false);
                    TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled = false;
                    m_DoActionFinished = false;
                    break;

                case ActionType.BackToMenu:
                    Debug.Log("DO BackToMenu");
                    AppPauseUtil.PauseGame(false, true, true);

                    // Loads the scene named "MainEntrance" with an empty key.
                    TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene("MainEntrance", 3f, string.Empty, false);
                    TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled = false;
                    m_DoActionFinished = false;
                    break;

                case ActionType.LoadNewGame:
                    AppPauseUtil.PauseGame(false, false, true);

                    // The first entry of the active scene list is the new-game scene. Loading is
                    // requested by sending a LoadSceneEvent instead of calling the load manager,
                    // and the menu music is stopped.
                    string sceneName = TMonoSingleton<TUIManager>.instance.gameScenes.activeSceneNames[0];

                    var levelData = new LoadSceneEvent();
                    levelData.sceneName = sceneName;

                    Debug.Log("NewGame sceneName:" + levelData.sceneName);

                    TMonoSingleton<TEventManager>.instance.SendEvent(levelData);
                    TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.WwiseStopMusMenutKey);
                    m_DoActionFinished = false;
                    break;

                case ActionType.LoadNewLevel:
                    AppPauseUtil.PauseGame(false, false, true);

                    // Finds the LevelCheckpoint page under the menu and has it load its selected
                    // scene. If the object or component is missing nothing loads, but menu input
                    // is still turned off and the flag cleared.
                    var checkpointObj = TMonoSingleton<TUIManager>.instance.menuManager.menu.transform.Find("LevelCheckpoint");
                    if (checkpointObj != null)
                    {
                        var checkpointItem = checkpointObj.GetComponent<TLevelCheckpoint>();
                        if (checkpointItem != null)
                        {
                            checkpointItem.DoLoadScene();
                        }
                    }                    

                    TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled = false;
                    m_DoActionFinished = false;
                    break;

                case ActionType.QuitAndDiscard:
                    // Both quit cases pause, turn off menu input, clear the flag and call
                    // Application.Quit, which has no effect when running in the editor.
                    Debug.Log("QuitApplication");
                    AppPauseUtil.PauseGame(false, true, true);

                    TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled = false;
                    m_DoActionFinished = false;
                    
                    Application.Quit();
                    break;

                case ActionType.QuitToDesktop:
                    Debug.Log("QuitApplication for QuitToDesktop");
                    AppPauseUtil.PauseGame(false, true, true);

                    TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled = false;
                    m_DoActionFinished = false;

                    Application.Quit();
                    break;

                default:
                    Debug.Log("Do None");
                    break;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Reacts to joystick input only. The base call moves the highlight by the vertical axis,
        /// then the horizontal axis is applied as well, negated, so pushing right moves down from
        /// No (0) to Yes (1) and pushing left moves back up.
        /// </summary>
        void UIDelayJoystickAxisAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            base.UIDelayJoystickAxisAction(param);

            var data = param as UIDelayJoystickAxisEvent;
            if (data == null)
                return;

            int idx = LevelHightlightIndex();

            Debug.Log("LevelHightlightIndex:" + idx);

            SelectItemByJoystick(-data.horizontal);
        }

        /// <summary>
        /// Forwards joystick interact presses to TLevel only while this dialog's GameObject is
        /// active.
        /// </summary>
        void UIInteractAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            if (!gameObject.activeSelf)
                return;

            base.UIInteractAction(param);
        }

        /// <summary>
        /// Goes back when the joystick return button is pressed down, without running any action.
        /// </summary>
        void UIReturnAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            var data = param as UIReturnButtonEvent;
            if (data == null)
                return;

            if (data.isButtonDown)
            {
                Back();
            }
        }

        /// <summary>
        /// Escape is handled only for non-joystick input, the reverse of the return-button check.
        /// Each input type therefore has exactly one back route.
        /// </summary>
        void UIEscapeAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
                return;

            var data = param as UIEscapeButtonEvent;
            if (data == null)
                return;

            if (data.isButtonDown)
            {
                Back();
            }
        }
        #endregion

        /// <summary>
        /// This overload only supports closing. Closing removes the listeners, clears the stored
        /// page and action, and hides the object. A request to open only logs an error naming the
        /// four-argument overload and changes nothing.
        /// </summary>
        public override void SetLevelActive(bool isActive, bool highlightFirstItem = false)
        {
            if (!isActive)
            {
                UnRegisterLevelListener();

                m_BackType = BackType.None;
                m_ActionType = ActionType.None;

                gameObject.SetActive(false);
            }
            else
            {
                Debug.LogError("请使用SetLevelActive(bool isActive, BackType backType, ActionType actionType, bool onYes)");
            }
        }

        /// <summary>
        /// Opens or closes the dialog; the GameObject's active state is set last in both cases.
        /// Opening registers the listeners, stores the return page and action, re-enables DoAction,
        /// refreshes the text and preselects Yes when onYes is true. Closing removes the listeners
        /// and clears the stored types.
        /// </summary>
        public void SetLevelActive(bool isActive, BackType backType, ActionType actionType, bool onYes)
        {
            if(!m_Inited)
                Init();

            if (isActive)
            {
                RegisterLevelListener();

                m_BackType = backType;
                m_ActionType = actionType;
                m_DoActionFinished = true;

                // RefreshInterface still sees the previous choice, so the InitItem1Child call
                // below is what applies onYes.
                RefreshInterface();

                if (m_DataRecord != null && m_DataRecord.Length > 0)
                {
                    m_DataRecord[0] = onYes ? 1 : 0;
                    InitItem1Child(m_DataRecord[0]);
                }
                else
                {
                    Debug.LogError("m_DataRecord is invalid");
                }
            }
            else
            {
                UnRegisterLevelListener();

                m_BackType = BackType.None;
                m_ActionType = ActionType.None;
            }

            gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Handlers are added when the dialog opens and removed when it closes, so the dialog
        /// receives input only while it is shown.
        /// </summary>
        void RegisterLevelListener()
        {
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
        }

        void UnRegisterLevelListener()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
        }
    }
}
