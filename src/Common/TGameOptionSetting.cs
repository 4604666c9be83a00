/*
 * Keeps the player's options in three GameOptionSetData sets: defaults built at startup, the
 * values last loaded or applied, and the values being edited. Load builds the resolution lists
 * from the display, fills in defaults, reads the stored set through TSceneDataManager and copies
 * it (or the defaults) into the other two. Setters change only the current set, except brightness,
 * which pushes gamma at once. Save stores the current set. Apply pushes each setting only when
 * forced or when it differs from the loaded set, and ApplyOptionSetsProcess then copies current
 * into loaded.
 */
namespace Assets.Scripts.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class TGameOptionSetting : MonoBehaviour
    {
        /// <summary>
        /// Version stamped on every set this class writes; a stored set with another version is
        /// restamped and saved again by Load.
        /// </summary>
        private const string optionSetVersion = "1.3.4";

        /// <summary>
        /// Baseline for change detection: each Apply step compares the current set against it, and
        /// ApplyOptionSetsProcess overwrites it with the current set once Apply has run.
        /// </summary>
        private GameOptionSetData m_LoadData = new GameOptionSetData();
        private GameOptionSetData m_CurrentData = new GameOptionSetData();
        /// <summary>
        /// Built by InitDefaultSetting during Load and copied into the current set by
        /// ResetToDefault or when nothing was stored.
        /// </summary>
        private GameOptionSetData m_DefaultData = new GameOptionSetData();

        /// <summary>
        /// These event objects are created once and reused for every send; ApplyBrightness writes
        /// the new gamma into gammaChgEvent just before sending it.
        /// </summary>
        private ChangeGammaValueEvent gammaChgEvent = new ChangeGammaValueEvent();
        private ShowInterestHintsEvent showHintEvent = new ShowInterestHintsEvent();
        private InputControllerChangedEvent inputControllerChangedEvent = new InputControllerChangedEvent();

        /// <summary>
        /// Filled by BuildSupportResolutions; both arrays hold at least one entry afterwards,
        /// because an empty bucket gets the display's native size added.
        /// </summary>
        private Resolution[] _fullscreenResolutions;
        private Resolution[] _windowResolutions;
        private int _fullscreenResIndex = 0;
        private int _windowResIndex = 0;

        /// <summary>
        /// Height-to-width ratios for 16:9, 16:10, 5:4, 4:3 and 3:2; a position in this array is
        /// cast straight to ScreenResRatio and used as a bucket index, so the order must match that
        /// enum.
        /// </summary>
        private float[] screenRatio = new float[]{9.0f/16.0f, 10.0f/16.0f, 0.8f, 0.75f, 0.6667f};
        /// <summary>
        /// Ratio bucket of the display's native size, set by BuildSupportResolutions with a
        /// fallback to 16x9; in 16x9 mode window and fullscreen sizes and indices are kept
        /// together.
        /// </summary>
        private ScreenResRatio _fullscreenResRatio = ScreenResRatio.Screen_Invalid;


        /// <summary>
        /// Number of brightness steps between gammaMin and gammaMax; ApplyAudio also uses it to
        /// scale the volume, so volume 5 becomes 50.
        /// </summary>
        private const int gammaLevelCount = 10;
        public float gammaMax = 1.2f;
        public float gammaMin = 0.8f;

        public bool acceptTermsService
        {
            get
            {
                return m_CurrentData.acceptTermsService;
            }
            set
            {
                m_CurrentData.acceptTermsService = value;
                // Writing the default set too means ResetToDefault keeps an accepted terms state
                // instead of clearing it.
                m_DefaultData.acceptTermsService = value;
            }
        }
        public int lastSelectChapter
        {
            get
            {
                return m_CurrentData.lastSelectChapter;
            }
            set
            {
                m_CurrentData.lastSelectChapter = value;
            }
        }

        public Resolution[] fullscreenResolutions
        {
            get { return _fullscreenResolutions ; }
        }
        public int fullscreenResIndex
        {
            get { return _fullscreenResIndex; }
            set
            {
                _fullscreenResIndex = value;
                // In 16x9 mode both lists are treated as one, so the same index is mirrored into
                // the window index; windowResIndex does the reverse.
                if (_fullscreenResRatio == ScreenResRatio.Screen_16x9)
                {
                    _windowResIndex = value;
                }
            }
        }
        public Resolution[] windowResolutions
        {
            get { return _windowResolutions; }
        }
        public int windowResIndex
        {
            get { return _windowResIndex; }
            set
            {
                _windowResIndex = value;
                if (_fullscreenResRatio == ScreenResRatio.Screen_16x9)
                {
                    _fullscreenResIndex = value;
                }
            }
        }

        public bool fullscreen
        {
            get { return m_CurrentData.fullScreen ; }
            set
            {
                if (m_CurrentData.fullScreen != value)
                {
                    m_CurrentData.fullScreen = value;
                }
            }
        }
        public int qualityLevel
        {
            get { return m_CurrentData.qualityLevel; }
            set { m_CurrentData.qualityLevel = value; }
        }
        public bool vSyncMode
        {
            get { return m_CurrentData.vSyncMode; }
            set { m_CurrentData.vSyncMode = value; }
        }

        public int brightness
        {
            get { return m_CurrentData.brightness; }
            set
            {
                // ApplyBrightness compares against m_LoadData, not the previous value, so a gamma
                // event is sent only while the new value differs from the loaded one.
                if (m_CurrentData.brightness != value)
                {
                    m_CurrentData.brightness = value;
                    ApplyBrightness();
                }
            }
        }
        public float gammaValue
        {
            get
            {
                // Same mapping ApplyBrightness uses: brightness clamps to 1..10 and each step adds
                // (1.2 - 0.8) / 10 = 0.04, so 5 gives 1.0 and 0 or below gives 0.84; gammaMin
                // itself is never returned.
                int level = m_CurrentData.brightness;
                if(level < 1) {
                    level = 1;
                } else if(level> gammaLevelCount) {
                    level = gammaLevelCount;
                }

                float gammaStep = (gammaMax - gammaMin) / gammaLevelCount;
                return gammaMin + gammaStep * level;
            }
        }

        public int audioVolume
        {
            get { return m_CurrentData.audioVolume; }
            set { m_CurrentData.audioVolume = value;}
        }
        public int gameLanguage
        {
            get { return m_CurrentData.gameLanguage; }
            set {
                m_CurrentData.gameLanguage = value;
            }
        }
        public bool enableObjectHints
        {
            get { return m_CurrentData.enableObjectHints; }
            set { m_CurrentData.enableObjectHints = value; }
        }

        public int mouseSensitivity
        {
            get { return m_CurrentData.mouseSensitivity; }
            set { m_CurrentData.mouseSensitivity = value; }
        }
        public bool joystickVibration
        {
            get { return m_CurrentData.joystickVibration; }
            set { m_CurrentData.joystickVibration = value; }
        }
        public int inputType
        {
            get { return m_CurrentData.inputType; }
            set { m_CurrentData.inputType = value; }
        }

        /// <summary>
        /// Stores a chosen size without applying it: in 16x9 mode it goes to both windowed and
        /// fullscreen sizes, otherwise only to the sizes of the mode fullScreen currently selects.
        /// </summary>
        public void ScreenSize(int width, int height)
        {
            if (_fullscreenResRatio == ScreenResRatio.Screen_16x9)
            {
                m_CurrentData.fullscreenWidth = m_CurrentData.windowWidth = width;
                m_CurrentData.fullscreenHeight = m_CurrentData.windowHeight = height;
            }
            else if (m_CurrentData.fullScreen)
            {
                m_CurrentData.fullscreenWidth = width;
                m_CurrentData.fullscreenHeight = height;
            }
            else
            {
                m_CurrentData.windowWidth = width;
                m_CurrentData.windowHeight = height;
            }
        }
        /// <summary>
        /// Classifies a size by height/width against screenRatio: a near match (difference below
        /// 0.001) returns at once, otherwise the closest entry wins only if it lies within 0.02.
        /// For example 1366x768 gives 0.5622 and matches 9/16, while 2560x1080 gives 0.4219, 0.14
        /// from the closest entry, and is Screen_Invalid.
        /// </summary>
        public ScreenResRatio GetScreenRatio(int width, int height)
        {
            ScreenResRatio res = ScreenResRatio.Screen_Invalid;
            float ratio = (float)height / width;
            float minRatioDiff = 1.0f;
            float ratioDiff;

            for (int i = 0; i < screenRatio.Length; i++)
            {
               ratioDiff = Mathf.Abs(screenRatio[i] - ratio);
               if (ratioDiff < 0.001f)
               {
                   return (ScreenResRatio)i;
               }
               if (ratioDiff < minRatioDiff)
               {
                   res = (ScreenResRatio)i;
                   minRatioDiff = ratioDiff;
               }
            }
            if (minRatioDiff >= 0.02f)
            {
                res = ScreenResRatio.Screen_Invalid;
            }
            Debug.Log("[GetScreenRatio]"+width+"x"+height+";res: "+res);
            return res;
        }

        /// <summary>
        /// Copies field by field so the three sets stay separate objects; a field not listed here
        /// is not carried between loaded, current and default values, nor kept through Load and
        /// ResetToDefault.
        /// </summary>
        public void CopyGameOptionSetData(GameOptionSetData src, GameOptionSetData dst)
        {
            dst.version = src.version;
            dst.fullscreenWidth = src.fullscreenWidth;
            dst.fullscreenHeight = src.fullscreenHeight;
            dst.windowWidth = src.windowWidth;
            dst.windowHeight = src.windowHeight;

            dst.fullScreen = src.fullScreen;

            dst.vSyncMode = src.vSyncMode;
            dst.qualityLevel = src.qualityLevel;
            dst.mouseSensitivity = src.mouseSensitivity;
            dst.joystickVibration = src.joystickVibration;

            dst.brightness = src.brightness;
            dst.audioVolume = src.audioVolume;

            dst.gameLanguage = src.gameLanguage;

            dst.enableObjectHints = src.enableObjectHints;

            dst.inputType = src.inputType;
            dst.acceptTermsService = src.acceptTermsService;
            dst.lastSelectChapter = src.lastSelectChapter;
        }

        /// <summary>
        /// Runs the apply steps in this order; each returns whether it acted, and those results are
        /// ignored here. Called from ApplyOptionSetsProcess once input is initialized.
        /// </summary>
        public void Apply(bool forceUpdate = false)
        {
            ApplyResolution(forceUpdate);
            ApplyBrightness(forceUpdate);
            ApplyVSyncMode(forceUpdate);
            ApplyLanguage(forceUpdate);
            ApplyObjectHints(forceUpdate);
            ApplyInputType(forceUpdate);
            ApplyAudio(forceUpdate);
        }

        /// <summary>
        /// Sends the volume to the Wwise RTPC named by TConstants.WwiseStopAudioOutputKey, scaled
        /// by gammaLevelCount, so a volume of 5 is sent as 50.
        /// </summary>
        private bool ApplyAudio(bool forceUpdate = false)
        {
            if (forceUpdate || m_CurrentData.audioVolume != m_LoadData.audioVolume)
            {
                Debug.Log("change audio volume :" + m_CurrentData.audioVolume);
                AkSoundEngine.SetRTPCValue(TConstants.WwiseStopAudioOutputKey, m_CurrentData.audioVolume * gammaLevelCount);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the active mode's size is checked: a change to the inactive mode's width or height
        /// sets nothing until the mode itself changes or Apply is forced.
        /// </summary>
        private bool ApplyResolution(bool forceUpdate = false)
        {
            bool screenModeChanged = forceUpdate || (m_CurrentData.fullScreen != m_LoadData.fullScreen);
            if (m_CurrentData.fullScreen)
            {
                if (screenModeChanged || 
                    m_CurrentData.fullscreenWidth != m_LoadData.fullscreenWidth || 
                    m_CurrentData.fullscreenHeight != m_LoadData.fullscreenHeight)
                {
                    Screen.SetResolution(m_CurrentData.fullscreenWidth, m_CurrentData.fullscreenHeight, true);
                    return true;
                }
            }
            else
            {
                if (screenModeChanged || 
                    m_CurrentData.windowWidth != m_LoadData.windowWidth || 
                    m_CurrentData.windowHeight != m_LoadData.windowHeight)
                {
                    Screen.SetResolution(m_CurrentData.windowWidth, m_CurrentData.windowHeight, false);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the other steps this compares against TUIManager's SystemLanguage, not the loaded
        /// set, so it acts whenever the two differ, whatever was loaded.
        /// </summary>
        public bool ApplyLanguage(bool forceUpdate = false)
        {
            if (forceUpdate || TMonoSingleton<TUIManager>.instance.SystemLanguage != m_CurrentData.gameLanguage)
            {
                TMonoSingleton<TUIManager>.instance.SystemLanguage = m_CurrentData.gameLanguage;
                return true;
            }
            return false;
        }
        public bool ApplyVSyncMode(bool forceUpdate = false)
        {
            if (forceUpdate || m_CurrentData.vSyncMode != m_LoadData.vSyncMode)
            {
                // A vSyncCount of 1 waits for every vertical blank; 0 turns vsync off.
                QualitySettings.vSyncCount = m_CurrentData.vSyncMode ? 1 : 0;
                return true;
            }
            return false;
        }
        public bool ApplyBrightness(bool forceUpdate = false)
        {
            if (forceUpdate || m_CurrentData.brightness != m_LoadData.brightness)
            {
                // Same clamp and step as gammaValue, so the event carries the value that property
                // reports.
                int level = m_CurrentData.brightness;
                if (level < 1)
                {
                    level = 1;
                }
                else if (level > gammaLevelCount)
                {
                    level = gammaLevelCount;
                }
                float gammaStep = (gammaMax - gammaMin) / gammaLevelCount;
                gammaChgEvent.gammaVal = gammaMin + gammaStep * level;
                TMonoSingleton<TEventManager>.instance.SendEvent(gammaChgEvent);
                return true;
            }
            return false;
        }
        public bool ApplyObjectHints(bool forceUpdate = false)
        {
            if (forceUpdate || m_CurrentData.enableObjectHints != m_LoadData.enableObjectHints)
            {
                // The flag is set before showHintEvent goes out, so it already holds the new value
                // when the event is sent.
                TMonoSingleton<TUIManager>.instance.showInterectHints = m_CurrentData.enableObjectHints;
                TMonoSingleton<TEventManager>.instance.SendEvent(showHintEvent);
                return true;
            }
            return false;
        }
        public bool ApplyInputType(bool forceUpdate = false)
        {
            if (forceUpdate || m_CurrentData.inputType != m_LoadData.inputType)
            {
                // Reads the inputType property, that is the current set: 0 maps to Keyboard and
                // any other value to Joystick.
                TPrefabSingleton<TInputManager>.GetInstance().inputType = inputType == 0 ? TInputManager.InputType.Keyboard : TInputManager.InputType.Joystick;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Persists the current set under the key gameoption, then starts a non-forced apply that
        /// waits for input initialization; any exception is logged and reported as false.
        /// </summary>
        public bool Save()
        {
            try
            {
                TPrefabSingleton<TSceneDataManager>.instance.SaveGameOptionSetData(m_CurrentData, "gameoption");

                //Apply optionset after Input is initialized.
                StartCoroutine(ApplyOptionSetsProcess());
            }
            catch (Exception e)
            {
                Debug.Log("[WriteOptionSet]" + e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Must run before other calls here use the resolution lists or defaults, since it builds
        /// both. The stored set's terms acceptance is carried into the defaults, a stored joystick
        /// choice falls back to keyboard when no joystick is connected, and a restamped or
        /// corrected set is saved back.
        /// </summary>
        public bool Load()
        {
            BuildSupportResolutions();
            InitDefaultSetting();

            bool isOptionSetLoaded = false;
            bool isOptionSetChanged = false;

            GameOptionSetData gameOptionSetData = TPrefabSingleton<TSceneDataManager>.instance.LoadGameOptionSetData("gameoption", optionSetVersion);
            if (gameOptionSetData != null)
            {
                if (gameOptionSetData.version != optionSetVersion)
                {
                    gameOptionSetData.version = optionSetVersion;
                    isOptionSetChanged = true;
                }
                isOptionSetLoaded = true;
            }

            if (isOptionSetLoaded)
            {
                if (gameOptionSetData.acceptTermsService)
                {
                    m_DefaultData.acceptTermsService = true;
                }
                CopyGameOptionSetData(gameOptionSetData, m_LoadData);
                CopyGameOptionSetData(m_LoadData, m_CurrentData);
            }
            else
            {
                // Nothing stored: the defaults become both the current and the loaded set.
                CopyGameOptionSetData(m_DefaultData, m_CurrentData);
                CopyGameOptionSetData(m_CurrentData, m_LoadData);
            }

            // Only the current set is corrected here; the loaded set keeps 1 until
            // ApplyOptionSetsProcess copies current over it.
            if (m_CurrentData.inputType == 1 && !TPrefabSingleton<TInputManager>.GetInstance().detectJoystickConnected())
            {
                 m_CurrentData.inputType = 0;
                 isOptionSetChanged = true;
            }

            if (isOptionSetChanged)
            {
                Save();
            }

            // Runs after the copy so the current sizes are snapped to entries that exist in the
            // built lists.
            UpdateResolutionIndex();

            // Forced so every setting is pushed once at startup even when it equals the loaded
            // set.
            StartCoroutine(ApplyOptionSetsProcess(true));

            // Set directly as well, so the UI uses the stored language before the forced apply
            // waits for input to initialize.
            TMonoSingleton<TUIManager>.instance.SystemLanguage = m_CurrentData.gameLanguage;

            return (m_LoadData != null);
        }


        /// <summary>
        /// Saves before UpdateResolutionIndex runs, so a size corrected there is applied but only
        /// stored on the next Save.
        /// </summary>
        public void ResetToDefault()
        {
            CopyGameOptionSetData(m_DefaultData, m_CurrentData);
            Save();
            UpdateResolutionIndex();

            StartCoroutine(ApplyOptionSetsProcess());
        }

        //同步当前系统分辨率和分辨率序号
        private void UpdateResolutionIndex()
        {
            // Finds the stored fullscreen size in the list; when it is missing the last entry is
            // used and its size written back into the current set. Assigning through the
            // properties also mirrors the index in 16x9 mode.
            fullscreenResIndex = FindResolutionIndex(m_CurrentData.fullscreenWidth, m_CurrentData.fullscreenHeight, fullscreenResolutions);
            if (fullscreenResIndex == -1)
            {
                fullscreenResIndex = fullscreenResolutions.Length - 1;
                m_CurrentData.fullscreenWidth = fullscreenResolutions[fullscreenResIndex].width;
                m_CurrentData.fullscreenHeight = fullscreenResolutions[fullscreenResIndex].height;
            }
            // In 16x9 mode the window size is not searched but taken from the same index as
            // fullscreen, overwriting the stored window size.
            if (_fullscreenResRatio == ScreenResRatio.Screen_16x9)
            {
                windowResIndex = fullscreenResIndex;
                m_CurrentData.windowWidth = windowResolutions[windowResIndex].width;
                m_CurrentData.windowHeight = windowResolutions[windowResIndex].height;
            }
            else
            {
                windowResIndex = FindResolutionIndex(m_CurrentData.windowWidth, m_CurrentData.windowHeight, windowResolutions);
                if (windowResIndex == -1)
                {
                    windowResIndex = windowResolutions.Length - 1;
                    m_CurrentData.windowWidth = windowResolutions[windowResIndex].width;
                    m_CurrentData.windowHeight = windowResolutions[windowResIndex].height;
                }
            }
        }
        /// <summary>
        /// Waits one frame at a time until TInputManager reports initialized, applies, then copies
        /// current into loaded so later unforced Apply calls act only on new edits.
        /// </summary>
        private IEnumerator ApplyOptionSetsProcess(bool forceSet = false)
        {
            while (!TPrefabSingleton<TInputManager>.GetInstance().checkInitialized)
            {
                yield return null;
            }
            Apply(forceSet);
            CopyGameOptionSetData(m_CurrentData, m_LoadData);
            yield break;            
        }
        /// <summary>
        /// Requires BuildSupportResolutions to have filled both lists; defaults use the last entry
        /// of each. Brightness 5 maps to gamma 1.0 with the default range. Fields not assigned here
        /// keep the values GameOptionSetData starts with.
        /// </summary>
        private void InitDefaultSetting()
        {
            m_DefaultData.version = optionSetVersion;

            int defIndexVal = _fullscreenResolutions.Length - 1;
            m_DefaultData.fullscreenWidth = _fullscreenResolutions[defIndexVal].width;
            m_DefaultData.fullscreenHeight = _fullscreenResolutions[defIndexVal].height;

            defIndexVal = _windowResolutions.Length - 1;
            m_DefaultData.windowWidth = _windowResolutions[defIndexVal].width;
            m_DefaultData.windowHeight = _windowResolutions[defIndexVal].height;

            m_DefaultData.fullScreen = true;

            m_DefaultData.vSyncMode = true;

            m_DefaultData.brightness = 5;
            m_DefaultData.audioVolume = 5;

            m_DefaultData.gameLanguage = TGameObjectSingleton<Assets.Scripts.TSteam.TSteamManager>.instance.GetCurrentGameLanguageIndex();

            m_DefaultData.enableObjectHints = true;

            m_DefaultData.acceptTermsService = false;
            m_DefaultData.lastSelectChapter = 0;

            // inputType defaults to 1 only when input started as Joystick and a joystick is
            // connected now; without a TInputManager instance it is not assigned.
            if (TPrefabSingleton<TInputManager>.GetInstance())
            {
                if(TPrefabSingleton<TInputManager>.GetInstance().originInputType == TInputManager.InputType.Keyboard)
                {
                    m_DefaultData.inputType = 0;
                }
                else if(TPrefabSingleton<TInputManager>.GetInstance().originInputType == TInputManager.InputType.Joystick)
                {
                    if (TPrefabSingleton<TInputManager>.GetInstance().detectJoystickConnected())
                    {
                        m_DefaultData.inputType = 1;
                    }
                    else
                    {
                        m_DefaultData.inputType = 0;
                    }
                }
                else
                {
                    m_DefaultData.inputType = 0;
                }  
            }
        }

        private void Start()
        {     
        }

        /// <summary>
        /// Linear search by width and height only; returns -1 when absent, which callers replace
        /// with the last index.
        /// </summary>
        private int FindResolutionIndex(int width, int height, Resolution[] resolutions)
        {
            for(int i =0; i < resolutions.Length ; i++)
            {
                if(resolutions[i].width == width && resolutions[i].height == height)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Matches on width and height only, so modes that differ just by refresh rate count as one
        /// and the first one seen is kept.
        /// </summary>
        private bool CheckResolutionExist(List<Resolution> listRes, Resolution addRes)
        {
            foreach(Resolution resDetail in listRes)
            {
                if(resDetail.width == addRes.width)
                {
                    if(resDetail.height == addRes.height)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts Screen.resolutions into one bucket per screenRatio entry, skipping unclassified
        /// sizes and duplicates. Fullscreen uses the bucket of the display's native ratio, falling
        /// back to 16x9 when that ratio is not recognized; the window list always uses bucket 0. An
        /// empty chosen bucket gets the native display size at 60 Hz, so neither array is ever
        /// empty.
        /// </summary>
        private void BuildSupportResolutions()
        {
            List<Resolution>[] listSupportRes = new List<Resolution>[] {
                new List<Resolution>(),
                new List<Resolution>(),
                new List<Resolution>(),
                new List<Resolution>(),
                new List<Resolution>()};

            int i;
            Resolution[] resList = Screen.resolutions;
            for (i = 0; i< listSupportRes.Length; i++)
            {
                listSupportRes[i] = new List<Resolution>();
            }
            for (i=0; i < resList.Length; i++) {
                ScreenResRatio resRatio = GetScreenRatio(resList[i].width, resList[i].height);
                if (resRatio != ScreenResRatio.Screen_Invalid && !CheckResolutionExist(listSupportRes[(int)resRatio],resList[i])) {
                    listSupportRes[(int)resRatio].Add(resList[i]);
                }
            }

            //build fullscreenResolution using 16:9 as default
            _fullscreenResRatio = GetScreenRatio(Display.main.systemWidth, Display.main.systemHeight);
            if (_fullscreenResRatio == ScreenResRatio.Screen_Invalid) {
                _fullscreenResRatio = ScreenResRatio.Screen_16x9;
            }

            if (listSupportRes[(int)_fullscreenResRatio].Count == 0)
            {
                Resolution addResRes = new Resolution();
                addResRes.width = Display.main.systemWidth;
                addResRes.height = Display.main.systemHeight;
                addResRes.refreshRate = 60;
                listSupportRes[(int)_fullscreenResRatio].Add(addResRes);
            }
            _fullscreenResolutions = listSupportRes[(int)_fullscreenResRatio].ToArray();

            if(listSupportRes[(int)0].Count == 0)
            {
                Resolution addResRes = new Resolution();
                addResRes.width = Display.main.systemWidth;
                addResRes.height = Display.main.systemHeight;
                addResRes.refreshRate = 60;
                listSupportRes[0].Add(addResRes);
            }
            _windowResolutions = listSupportRes[0].ToArray();

        }
    }
}
