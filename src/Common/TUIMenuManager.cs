/*
 * Drives a menu whose panels (TLevel components) live under a child object named Menu. Each panel
 * is either found in that hierarchy or instantiated on first use from a Resources prefab, and
 * every Set...Active call first switches off the active panels so only one shows. ShowMenu and
 * HideMenu toggle the Menu root, the menuEnabled flag and the input manager's UI mode, and
 * HideMenu also unpauses the game and hands control back to the bag manager. Input reaches the
 * menu through event-manager handlers that RegisterMenuListener hooks up; they filter by joystick
 * or non-joystick input, then open, close or toggle the menu through guarded handlers.
 * Language-indexed getters supply the font, size, spacing and cell width for each language.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Assets.Scripts.Common
{
    /// <summary>
    /// Awake requires a child named Menu under this object's transform, and the isEntranceMenu
    /// setter requires Menu to have a child named Background that carries an Image.
    /// </summary>
    public class TUIMenuManager : MonoBehaviour
    {
        private GameObject m_Menu;
        private GameObject m_ChildMenu;
        private GameObject m_TimelineMenu;
        private Transform m_LevelEntrance;
        private Transform m_LevelTermsService;//服务条款
        private Transform m_LevelCredits;//致谢名单
        private Transform m_LevelSave;
        private Transform m_LevelEntranceAndContinue;
        private Transform m_LevelCheckpoint;
        private Transform m_LevelSceneSettings;
        private Transform m_LevelSettings;
        private Transform m_LevelVideo;
        private Transform m_LevelAudio;

        private Transform m_LevelGamePlay;
        private Transform m_LevelSceneGamePlay;
        private Transform m_LevelAlert;
        private Transform m_LevelChapter;
        private Transform m_LevelDialog;

        /// <summary>
        /// Panel most recently shown through one of the Set...Active methods that record it. It is
        /// assigned whether that call activated or deactivated the panel, and HideMenu clears it to
        /// null.
        /// </summary>
        private Transform m_LevelCurrent;

        /// <summary>
        /// Backing flag for isEntranceMenu. SetLevelSettingsActive chooses its panel from this
        /// flag, and the joystick connection handler does nothing while it is true.
        /// </summary>
        private bool m_IsEntranceMenu = false;

        private bool m_UiOperateModeBeforeMenu = false;

        /// <summary>
        /// Callers can only read this; the Set...Active methods and HideMenu are the only code here
        /// that changes it.
        /// </summary>
        public Transform LevelCurrent
        {
            get
            {
                return m_LevelCurrent;
            }

            private set
            {
                m_LevelCurrent = value;
            }
        }

        /// <summary>
        /// Root object that holds every panel; it is inactive while the menu is closed.
        /// </summary>
        public GameObject menu
        {
            get
            {
                return m_Menu;
            }
        }

        public int[] fontSize;//仿宋， //思源黑体CN ExtraLight，  华文仿宋
        public int[] lineSpacing;
        public Font[] font;//仿宋， //思源黑体CN ExtraLight，  华文仿宋

        /// <summary>
        /// systemLanguage is an index into TInternationalization.LanguageList, and the language's
        /// display name picks the width. English gives 40; Simplified and Traditional Chinese,
        /// Japanese and Korean give 100; any other name gives 60.
        /// </summary>
        public int GetCellWidth(int systemLanguage)
        {
            switch (TInternationalization.LanguageList[systemLanguage])
            {
                case "English":
                    return 40;
                case "简体中文":
                    return 100;
                case "繁體中文":
                    return 100;
                case "日本語":
                    return 100;
                case "한국어":
                    return 100;
                default:
                    return 60;
            }
        }


        /// <summary>
        /// English maps to font[0], Simplified Chinese to font[1] and every other language to
        /// font[2], so the font array needs at least three entries assigned on the component.
        /// </summary>
        public Font GetFont(int systemLanguage)
        {
            switch (TInternationalization.LanguageList[systemLanguage])
            {
                case "English":
                    return font[0];
                case "简体中文":
                    return font[1];
                default:
                    return font[2];
            }
        }

        /// <summary>
        /// English gets 100 and every other language 70, since the Simplified Chinese case returns
        /// the same value as the default.
        /// </summary>
        public int GetFontSize(int systemLanguage)
        {
            switch (TInternationalization.LanguageList[systemLanguage])
            {
                case "English":
                    return 100;
                case "简体中文":
                    return 70;
                default:
                    return 70;
            }
        }

        /// <summary>
        /// English gets 140 and all other languages 150; the Simplified Chinese case matches the
        /// default.
        /// </summary>
        public int GetLineSpacing(int systemLanguage)
        {
            switch (TInternationalization.LanguageList[systemLanguage])
            {
                case "English":
                    return 140;
                case "简体中文":
                    return 150;
                default:
                    return 150;
            }
        }

        /// <summary>
        /// Assigned once in Awake; outside code can read it but not change it.
        /// </summary>
        public Color highlightColor
        {
            get;
            private set;
        }

        /// <summary>
        /// Assigned once in Awake alongside highlightColor; it is read-only outside this class.
        /// </summary>
        public Color commonColor
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting this also recolours the Menu's Background image. True gives opaque black; false
        /// gives Color.black * 0.9f, which scales every channel including alpha, so the result is
        /// black at 0.9 alpha.
        /// </summary>
        public bool isEntranceMenu
        {
            get
            {
                return m_IsEntranceMenu;
            }
            set
            {
                m_IsEntranceMenu = value;
                m_Menu.transform.Find("Background").GetComponent<Image>().color = value ? Color.black : Color.black * 0.9f;
            }
        }


        /// <summary>
        /// ShowMenu sets this to true and HideMenu sets it to false. The UI start and escape
        /// handlers read it to decide whether a button press closes or opens the menu.
        /// </summary>
        public bool menuEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Must run before any panel method or the isEntranceMenu setter, because they all reach
        /// their objects through m_Menu.
        /// </summary>
        void Awake()
        {
            Debug.Log("TUIMenuManager Awake");
            m_Menu = transform.Find("Menu").gameObject;
            if (m_Menu == null)
            {
                Debug.Log("m_Menu is null");
            }else
            {
                Debug.Log("m_Menu is not null");
            }
            // The menu starts hidden; ShowMenu is the only method here that turns it on.
            m_Menu.SetActive(false);
            highlightColor = new Color(0.776f, 0.662f, 0.384f);
            commonColor = new Color(0.36f, 0.3f, 0.168f);

            // Must come after m_Menu is assigned, because the setter looks up Background under it.
            // The starting state is the in-scene menu with the 0.9-alpha background.
            isEntranceMenu = false;
        }

        /// <summary>
        /// Creates the save panel on first use. A child already named LevelSave under Menu is
        /// reused; otherwise the Common/LevelSave prefab is loaded from Resources, instantiated
        /// under Menu and switched off. The other Add methods follow the same pattern for their own
        /// panel names and component types.
        /// </summary>
        private void AddLevelSave()
        {
            if (m_LevelSave == null)
            {
                m_LevelSave = m_Menu.transform.Find("LevelSave");
                if (m_LevelSave == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelSave");
                    m_LevelSave = Instantiate(prefab, m_Menu.transform).transform;
                    // Instantiate appends (Clone) to the object's name. Renaming it lets the Find
                    // above locate it on later calls, so a single instance is kept.
                    m_LevelSave.gameObject.name = "LevelSave";
                    // A new panel starts inactive; the calling setter decides whether to show it.
                    m_LevelSave.GetComponent<TLevelSave>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelTermsService()
        {
            if (m_LevelTermsService == null)
            {
                m_LevelTermsService = m_Menu.transform.Find("LevelTermsService");
                if (m_LevelTermsService == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelTermsService");
                    m_LevelTermsService = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelTermsService.gameObject.name = "LevelTermsService";
                    m_LevelTermsService.GetComponent<TLevelTermsService>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelCredits()
        {
            if (m_LevelCredits == null)
            {
                m_LevelCredits = m_Menu.transform.Find("LevelCredits");
                if (m_LevelCredits == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelCredits");
                    m_LevelCredits = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelCredits.gameObject.name = "LevelCredits";
                    m_LevelCredits.GetComponent<TLevelCredits>().SetLevelActive(false);
                }
            }
        }

        /// <summary>
        /// The chapter panel is the one ShowMenuHandle opens and HideMenu closes.
        /// </summary>
        private void AddLevelChapter()
        {
            if (m_LevelChapter == null)
            {
                m_LevelChapter = m_Menu.transform.Find("LevelChapter");
                if (m_LevelChapter == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelChapter");
                    m_LevelChapter = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelChapter.gameObject.name = "LevelChapter";
                    m_LevelChapter.GetComponent<TLevelChapter>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelDialog()
        {
            if (m_LevelDialog == null)
            {
                m_LevelDialog = m_Menu.transform.Find("LevelDialog");
                if (m_LevelDialog == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelDialog");
                    m_LevelDialog = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelDialog.gameObject.name = "LevelDialog";
                    m_LevelDialog.GetComponent<TLevelDialog>().SetLevelActive(false);
                }
            }
        }

        /// <summary>
        /// The entrance panel is shown only when no scene has been unlocked yet; see
        /// SetLevelEntranceActive.
        /// </summary>
        private void AddLevelEntrance()
        {
            if (m_LevelEntrance == null)
            {
                m_LevelEntrance = m_Menu.transform.Find("LevelEntrance");
                if (m_LevelEntrance == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelEntrance");
                    m_LevelEntrance = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelEntrance.gameObject.name = "LevelEntrance";
                    m_LevelEntrance.GetComponent<TLevelEntrance>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelEntranceAndContinue()
        {
            if (m_LevelEntranceAndContinue == null)
            {
                m_LevelEntranceAndContinue = m_Menu.transform.Find("LevelEntranceAndContinue");
                if (m_LevelEntranceAndContinue == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelEntranceAndContinue");
                    m_LevelEntranceAndContinue = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelEntranceAndContinue.gameObject.name = "LevelEntranceAndContinue";
                    m_LevelEntranceAndContinue.GetComponent<TLevelEntranceAndContinue>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelCheckpoint()
        {
            if (m_LevelCheckpoint == null)
            {
                m_LevelCheckpoint = m_Menu.transform.Find("LevelCheckpoint");
                if (m_LevelCheckpoint == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelCheckpoint");
                    m_LevelCheckpoint = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelCheckpoint.gameObject.name = "LevelCheckpoint";
                    m_LevelCheckpoint.GetComponent<TLevelCheckpoint>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelSceneSettings()
        {
            if (m_LevelSceneSettings == null)
            {
                m_LevelSceneSettings = m_Menu.transform.Find("LevelSceneSettings");
                if (m_LevelSceneSettings == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelSceneSettings");
                    m_LevelSceneSettings = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelSceneSettings.gameObject.name = "LevelSceneSettings";
                    m_LevelSceneSettings.GetComponent<TLevelSceneSettings>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelSettings()
        {
            if (m_LevelSettings == null)
            {
                m_LevelSettings = m_Menu.transform.Find("LevelSettings");
                if (m_LevelSettings == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelSettings");
                    m_LevelSettings = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelSettings.gameObject.name = "LevelSettings";
                    m_LevelSettings.GetComponent<TLevelSettings>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelVideo()
        {
            if (m_LevelVideo == null)
            {
                m_LevelVideo = m_Menu.transform.Find("LevelVideo");
                if (m_LevelVideo == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelVideo");
                    m_LevelVideo = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelVideo.gameObject.name = "LevelVideo";
                    m_LevelVideo.GetComponent<TLevelVideo>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelAudio()
        {
            if (m_LevelAudio == null)
            {
                m_LevelAudio = m_Menu.transform.Find("LevelAudio");
                if (m_LevelAudio == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelAudio");
                    m_LevelAudio = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelAudio.gameObject.name = "LevelAudio";
                    m_LevelAudio.GetComponent<TLevelAudio>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelGamePlay()
        {
            if (m_LevelGamePlay == null)
            {
                m_LevelGamePlay = m_Menu.transform.Find("LevelGamePlay");
                if (m_LevelGamePlay == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelGamePlay");
                    m_LevelGamePlay = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelGamePlay.gameObject.name = "LevelGamePlay";
                    m_LevelGamePlay.GetComponent<TLevelGamePlay>().SetLevelActive(false);
                }
            }
        }

        private void AddLevelSceneGamePlay()
        {
            if (m_LevelSceneGamePlay == null)
            {
                m_LevelSceneGamePlay = m_Menu.transform.Find("LevelSceneGamePlay");
                if (m_LevelSceneGamePlay == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelSceneGamePlay");
                    m_LevelSceneGamePlay = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelSceneGamePlay.gameObject.name = "LevelSceneGamePlay";
                    m_LevelSceneGamePlay.GetComponent<TLevelSceneGamePlay>().SetLevelActive(false);
                }
            }
        }

        /// <summary>
        /// Same lazy creation as the other panels. The alert component's SetLevelActive is later
        /// called with back and action types rather than a highlight flag.
        /// </summary>
        private void AddLevelAlert()
        {
            if (m_LevelAlert == null)
            {
                m_LevelAlert = m_Menu.transform.Find("LevelAlert");
                if (m_LevelAlert == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Common/LevelAlert");
                    m_LevelAlert = Instantiate(prefab, m_Menu.transform).transform;
                    m_LevelAlert.gameObject.name = "LevelAlert";
                    m_LevelAlert.GetComponent<TLevelAlert>().SetLevelActive(false);
                }
            }
        }

        /// <summary>
        /// Hides whatever panel is showing and makes sure the checkpoint panel exists. When
        /// activating, it works out which scene entry was unlocked last before initialising and
        /// showing the panel; deactivating skips both the lookup and Init.
        /// </summary>
        public void SetLevelCheckpointActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();
            if (m_LevelCheckpoint == null)
            {
                AddLevelCheckpoint();
            }

            if (isActive)
            {
                // Looks up the position of the last unlocked scene in the UI manager's active
                // scene list. For example, with scenes A, B, C where B was unlocked last, idx
                // becomes 1.
                string lastUnlockSceneName = TPrefabSingleton<TSceneDataManager>.instance.LastUnlockSceneName();
                string[] sceneNames = TMonoSingleton<TUIManager>.instance.gameScenes.activeSceneNames;
                int idx = -1;
                for (int i = 0; i < sceneNames.Length; i++)
                {
                    if (sceneNames[i] == lastUnlockSceneName)
                    {
                        idx = i;
                        break;
                    }
                }
                // A name that is not found leaves idx at -1, and the conditional turns that into
                // 0, the same value a match at index 0 produces.
                m_LevelCheckpoint.GetComponent<TLevelCheckpoint>().UnlockIdx = idx > 0 ? idx : 0;
                m_LevelCheckpoint.GetComponent<TLevelCheckpoint>().Init();
            }

            // Activation happens after Init, and LevelCurrent is updated even when isActive is
            // false.
            m_LevelCheckpoint.GetComponent<TLevelCheckpoint>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelCheckpoint;
        }

        /// <summary>
        /// Same hide, create, show and record sequence as the other panel setters, applied to the
        /// terms panel.
        /// </summary>
        public void SetLevelTermsService(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelTermsService == null)
            {
                AddLevelTermsService();
            }


            m_LevelTermsService.GetComponent<TLevelTermsService>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelTermsService;
        }

        public void SetLevelCredits(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelCredits == null)
            {
                AddLevelCredits();
            }


            m_LevelCredits.GetComponent<TLevelCredits>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelCredits;
        }

        /// <summary>
        /// Sets the UI manager's hasRun flag before showing the save panel, whatever the value of
        /// isActive. LevelCurrent is left unchanged.
        /// </summary>
        public void SetLevelSave(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();
            TMonoSingleton<TUIManager>.instance.hasRun = true;
            if (m_LevelSave == null)
            {
                AddLevelSave();
            }

            m_LevelSave.GetComponent<TLevelSave>().SetLevelActive(isActive, highlightFirstItem);
        }

        /// <summary>
        /// Chooses between the plain entrance panel and the entrance-and-continue panel. A null or
        /// empty last-unlocked scene name means nothing has been unlocked, so only the plain
        /// entrance is shown; any other name routes to the continue variant with the same
        /// arguments.
        /// </summary>
        public void SetLevelEntranceActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();
            string lastUnlockSceneName = TPrefabSingleton<TSceneDataManager>.instance.LastUnlockSceneName();
            if (string.IsNullOrEmpty(lastUnlockSceneName))
            {
                HideMenuAllChildLevel();

                if (m_LevelEntrance == null)
                {
                    AddLevelEntrance();
                }

                m_LevelEntrance.GetComponent<TLevelEntrance>().SetLevelActive(isActive, highlightFirstItem);
                LevelCurrent = m_LevelEntrance;

            }
            else
            {
                SetLevelEntranceAndContinueActive(isActive, highlightFirstItem);
            }
        }

        /// <summary>
        /// Private; it is reached only through SetLevelSettingsActive when the menu is not the
        /// entrance menu.
        /// </summary>
        private void SetLevelSceneSettingsActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelSceneSettings == null)
            {
                AddLevelSceneSettings();
            }

            m_LevelSceneSettings.GetComponent<TLevelSceneSettings>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelSceneSettings;
        }

        /// <summary>
        /// Private; it is reached from SetLevelEntranceActive once some scene has been unlocked.
        /// </summary>
        private void SetLevelEntranceAndContinueActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();
            if (m_LevelEntranceAndContinue == null)
            {
                AddLevelEntranceAndContinue();
            }

            m_LevelEntranceAndContinue.GetComponent<TLevelEntranceAndContinue>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelEntranceAndContinue;
        }

        /// <summary>
        /// Does not set LevelCurrent. ShowMenuHandle opens this panel with its first item
        /// highlighted, and HideMenu calls it with false before disabling the Menu root.
        /// </summary>
        public void SetLevelChapterActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelChapter == null)
            {
                AddLevelChapter();
            }

            m_LevelChapter.GetComponent<TLevelChapter>().SetLevelActive(isActive, highlightFirstItem);
        }

        /// <summary>
        /// Used by the joystick connection handler to show the dialog panel; LevelCurrent is left
        /// as it was.
        /// </summary>
        public void SetLevelDialogActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelDialog == null)
            {
                AddLevelDialog();
            }

            m_LevelDialog.GetComponent<TLevelDialog>().SetLevelActive(isActive, highlightFirstItem);
        }

        /// <summary>
        /// Routes by the isEntranceMenu flag of the menu manager held by the UI manager. On the
        /// entrance menu it shows the general settings panel; otherwise it delegates to the
        /// in-scene settings panel.
        /// </summary>
        public void SetLevelSettingsActive(bool isActive, bool highlightFirstItem = false)
        {
            if (TMonoSingleton<TUIManager>.instance.menuManager.isEntranceMenu)
            {
                HideMenuAllChildLevel();

                if (m_LevelSettings == null)
                {
                    AddLevelSettings();
                }

                m_LevelSettings.GetComponent<TLevelSettings>().SetLevelActive(isActive, highlightFirstItem);
                LevelCurrent = m_LevelSettings;
            }
            else
            {
                SetLevelSceneSettingsActive(isActive, highlightFirstItem);
            }
        }

        public void SetLevelVideoActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelVideo == null)
            {
                AddLevelVideo();
            }

            m_LevelVideo.GetComponent<TLevelVideo>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelVideo;
        }

        public void SetLevelAudioActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelAudio == null)
            {
                AddLevelAudio();
            }

            m_LevelAudio.GetComponent<TLevelAudio>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelAudio;
        }

        public void SetLevelSceneGamePlayActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelSceneGamePlay == null)
            {
                AddLevelSceneGamePlay();
            }

            m_LevelSceneGamePlay.GetComponent<TLevelSceneGamePlay>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelSceneGamePlay;
        }

        public void SetLevelGamePlayActive(bool isActive, bool highlightFirstItem = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelGamePlay == null)
            {
                AddLevelGamePlay();
            }

            m_LevelGamePlay.GetComponent<TLevelGamePlay>().SetLevelActive(isActive, highlightFirstItem);
            LevelCurrent = m_LevelGamePlay;
        }

        /// <summary>
        /// Takes back and action types instead of a highlight flag and forwards them, together with
        /// onYes, to the alert panel after the usual hide-and-create steps.
        /// </summary>
        public void SetLevelAlertActive(bool isActive, TLevelAlert.BackType backType, TLevelAlert.ActionType actionType, bool onYes = false)
        {
            HideMenuAllChildLevel();

            if (m_LevelAlert == null)
            {
                AddLevelAlert();
            }

            m_LevelAlert.GetComponent<TLevelAlert>().SetLevelActive(isActive, backType, actionType, onYes);
            LevelCurrent = m_LevelChapter;
        }

        /// <summary>
        /// Only makes the Menu root visible, sets menuEnabled and switches input to UI mode.
        /// Pausing and choosing a panel are left to the caller, as ShowMenuHandle does.
        /// </summary>
        public void ShowMenu()
        {
            m_Menu.SetActive(true);
            menuEnabled = true;
            TPrefabSingleton<TInputManager>.instance.uiOperateMode = true;
        }

        /// <summary>
        /// Undoes the opening steps in order: clears menuEnabled, takes input out of UI mode,
        /// unpauses, turns off the chapter panel, hides the Menu root and forgets the current
        /// panel. It then re-enables bag operation, which both guarded handlers require, and closes
        /// the bag.
        /// </summary>
        public void HideMenu()
        {
            menuEnabled = false;
            TPrefabSingleton<TInputManager>.instance.uiOperateMode = false;

            // Pairs with PauseGame(true) in ShowMenuHandle. A menu opened through the joystick
            // disconnect path was never paused, but is unpaused here all the same.
            AppPauseUtil.PauseGame(false);
            SetLevelChapterActive(false);
            m_Menu.SetActive(false);
            LevelCurrent = null;
            TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag = true;
            TMonoSingleton<TUIManager>.instance.uibagManager.CloseBagAction();
        }

        /// <summary>
        /// Called at the start of every panel setter so that at most one panel is visible.
        /// GetComponentsInChildren without includeInactive skips components on inactive objects, so
        /// only the panels that are currently active get switched off.
        /// </summary>
        public void HideMenuAllChildLevel()
        {
            TLevel[] levels = m_Menu.GetComponentsInChildren<TLevel>();

            foreach (TLevel item in levels)
            {
                TLevel level = item.transform.GetComponent<TLevel>();
                if (level != null)
                {
                    level.SetLevelActive(false);
                }
            }
        }

        /// <summary>
        /// The handlers are not hooked up in Awake, so the menu ignores input until this is called.
        /// Each handler is unregistered before it is registered, so a second call re-adds it rather
        /// than adding a duplicate, provided the event manager's unregister removes the earlier
        /// registration.
        /// </summary>
        public void RegisterMenuListener()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_StartButtonDown, StartButtonAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_StartButton, UIStartButtonAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_EscapeButtonDown, EscapeAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_JoystickConnected, JoystickConnectedAction);

            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_StartButtonDown, StartButtonAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_StartButton, UIStartButtonAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_EscapeButtonDown, EscapeAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_JoystickConnected, JoystickConnectedAction);
        }

        /// <summary>
        /// Removes the same four handlers so that the event manager holds no delegates pointing at
        /// this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_StartButtonDown, StartButtonAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_StartButton, UIStartButtonAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_EscapeButtonDown, EscapeAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_JoystickConnected, JoystickConnectedAction);
        }

        /// <summary>
        /// Opens the menu only when no timeline is playing, no bag item is being moved and the bag
        /// can be operated; otherwise the press is ignored. The game is paused before ShowMenu
        /// runs, and the chapter panel opens with its first item highlighted.
        /// </summary>
        private void ShowMenuHandle()
        {
            if (!TMonoSingleton<TUIManager>.instance.uiTimelineManager.isPlaying)
            {
                if (!TMonoSingleton<TUIManager>.instance.uibagManager.IsItemMoving)
                {
                    if (TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag)
                    {
                        AppPauseUtil.PauseGame(true);
                        ShowMenu();
                        SetLevelChapterActive(true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Closing skips the timeline check; it only requires that no bag item is moving and that
        /// the bag can be operated.
        /// </summary>
        private void HideMenuHandle()
        {
            if (!TMonoSingleton<TUIManager>.instance.uibagManager.IsItemMoving)
            {
                if (TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag)
                {
                    HideMenu();
                }
            }
        }

        /// <summary>
        /// Acts only for joystick input and outside the entrance menu. On reconnection, a dialog
        /// panel that is already visible gets its alert button enabled. On disconnection, the menu
        /// root and dialog panel are shown with that button disabled, bypassing the guards in
        /// ShowMenuHandle and without pausing the game.
        /// </summary>
        void JoystickConnectedAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }

            // The cast yields null for any other event type, and such events are ignored.
            JoystickConnectedEvent downEvent = param as JoystickConnectedEvent;

            if (downEvent == null)
            {
                return;
            }

            if (!isEntranceMenu)
            {
                if (downEvent.joystickConnected)
                {
                    // The null check covers the case where the dialog panel has never been
                    // created.
                    if (m_LevelDialog != null && m_LevelDialog.gameObject.activeSelf)
                    {
                        m_LevelDialog.GetComponent<TLevelDialog>().ActiveAlertButton(true);
                    }
                }
                else
                {
                    ShowMenu();
                    SetLevelDialogActive(true);
                    // m_LevelDialog is non-null here because SetLevelDialogActive creates the
                    // panel if it is missing.
                    m_LevelDialog.GetComponent<TLevelDialog>().ActiveAlertButton(false);
                }
            }

        }

        /// <summary>
        /// Joystick only; the start button can open the menu but never closes it.
        /// </summary>
        void StartButtonAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }

            StartButtonDownEvent downEvent = param as StartButtonDownEvent;

            if (downEvent == null)
            {
                return;
            }
            ShowMenuHandle();
        }

        /// <summary>
        /// Joystick-only toggle. On button down it closes the menu when menuEnabled is true and
        /// opens it otherwise, in both cases through the guarded handlers; button-up events do
        /// nothing.
        /// </summary>
        void UIStartButtonAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }

            UIStartButtonEvent downEvent = param as UIStartButtonEvent;

            if (downEvent == null)
            {
                return;
            }

            if (downEvent.isButtonDown)
            {
                if (menuEnabled)
                {
                    HideMenuHandle();
                }
                else
                {
                    ShowMenuHandle();
                }
            }
        }

        /// <summary>
        /// Counterpart of StartButtonAction for non-joystick input: with any input type other than
        /// Joystick, the escape key opens the menu but does not close it.
        /// </summary>
        void EscapeAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }

            EscapeButtonDownEvent downEvent = param as EscapeButtonDownEvent;

            if (downEvent == null)
            {
                return;
            }

            ShowMenuHandle();
        }

        /// <summary>
        /// Toggle counterpart of UIStartButtonAction for non-joystick input, keyed on the UI escape
        /// event's isButtonDown flag and using the same guarded open and close handlers.
        /// </summary>
        void UIEscapeAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }

            UIEscapeButtonEvent downEvent = param as UIEscapeButtonEvent;

            if (downEvent == null)
            {
                return;
            }

            if (downEvent.isButtonDown)
            {
                if (menuEnabled)
                {
                    HideMenuHandle();
                }
                else
                {
                    ShowMenuHandle();
                }
            }
        }

    }
}
