/*
 * Singleton that owns the UI canvas and builds its panels from prefabs under Resources/Common,
 * keeping each panel object and its manager component so other code reaches the managers through
 * properties. init must run first: it finds the canvas tagged UICanvas and picks the UI camera,
 * and every Add method parents its panel under that canvas. Panels are ordered by fixed sibling
 * indices, so the border and saving icon draw above the menu and load screens. The class also
 * chains the loading scene after scene unloads, loads and unloads the Main sound bank, mutes audio
 * output when focus is lost, and fades a saving icon while scene data is written.
 */
#region

using System.Collections;
using System.IO;
using Assets.Scripts.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

#endregion

namespace Assets.Scripts.Common
{
	public class TUIManager : TMonoSingleton<TUIManager>
	{
		private GameObject m_Canvas;

		private GameObject m_Menu;

		private GameObject m_Bag;

		private GameObject m_Load;

		private GameObject m_Back;

		private GameObject m_UIHints;

		private GameObject m_InteractHints;

		private GameObject m_ButtonHints;

		private GameObject m_Cursor;

		private GameObject m_UIButtons;

		private GameObject m_OptionSet;

		private GameObject m_GameScenes;

		private GameObject m_Timeline;

		private GameObject m_Border;

		private GameObject m_Saving;

		private GameObject m_BlankMask;

		private TUIBagManager m_UIBagManager;

		private TUIBackManager m_UIBackManager;

		private TUIHintsManager m_UIHintsManager;

		private TInteractHintsManager m_InteractHintsManager;

		private TButtonHintsManager m_ButtonHintsManager;

		private TLoadManager m_LoadManager;

		private TUIMenuManager m_UIMenuManager;

		private TUIButtonsManager m_UIButtonsManager;

		private TGameOptionSetting m_GameOptionSet;

		private TGameScenesManager m_GameScenesManager;

		private TUITimelineManager m_UITimelineManager;

		/// <summary>
		/// Set by AddSaving and driven by SavingProcess, so AddSaving must run before
		/// ShowSavingIcon.
		/// </summary>
		private Image savingImage;

		private Image blankScreenImage;

		//主菜单界面
		private const int kMenuIndex = 30;

		//背包界面
		private const int kBagIndex = 12;

		//timeline
		private const int kTimelineIndex = 12;

		//背景界面
		private const int kBackIndex = 9;

		//提示界面
		private const int kHintIndex = 1;

		/// <summary>
		/// Interact hints, button hints and the hint panel all ask for index 1; each
		/// SetSiblingIndex call inserts at that slot and pushes the earlier one up, so whichever
		/// Add runs last ends up at index 1, drawn beneath the others.
		/// </summary>
		private const int kInteractHintsIndex = 1;

		private const int kButtonHintsIndex = 1;

		//读档界面
		private const int kLoadIndex = 50;

		//timeline遮罩
		private const int kTimelineMask = 10;

		//边界
		private const int kBorder = 99;

		//Saving
		private const int kSaving = 100;

		private int m_GUICode;

		private Camera m_MainCamera;

		private GUIStyle m_GuiStyle;

		/// <summary>
		/// True while a SavingProcess coroutine is running; a second ShowSavingIcon call waits on
		/// it, so two runs never drive savingImage at once.
		/// </summary>
		private bool bSavingProcess;

		public bool hasRun { get; set; }

		/// <summary>
		/// Reads the Canvas component from m_Canvas on every access, so it depends on init having
		/// found the tagged canvas.
		/// </summary>
		public Canvas canvas
		{
			get { return m_Canvas.GetComponent<Canvas>(); }
		}

		public Camera mainCamera
		{
			// Caches Camera.main on first use; a cached camera that Unity has destroyed compares
			// equal to null, so the next read fetches Camera.main again.
			get
			{
				if (m_MainCamera == null)
				{
					m_MainCamera = Camera.main;
				}

				return m_MainCamera;
			}
		}

		public int SystemLanguage { get; set; }

		public string Version { get; private set; }

		public bool showInterectHints { get; set; }

		public string nextSceneName { get; set; }

		public string savePointName { get; set; }

		public bool compressMode { get; set; }

		/// <summary>
		/// Forces the cached camera to the current Camera.main, for when a new main camera replaces
		/// one that still exists.
		/// </summary>
		public void UpdateMainCamera()
		{
			m_MainCamera = Camera.main;
		}

		private void Update()
		{
		}

		public TUITimelineManager uiTimelineManager
		{
			get { return m_UITimelineManager; }
		}

		public TUIBagManager uibagManager
		{
			get { return m_UIBagManager; }
		}

		public TUIBackManager uibackManager
		{
			get { return m_UIBackManager; }
		}

		public TUIHintsManager uiHintsManager
		{
			get { return m_UIHintsManager; }
		}

		public TInteractHintsManager interactHintsManager
		{
			get { return m_InteractHintsManager; }
		}

		public TButtonHintsManager buttonHintsManager 
		{
			get { return m_ButtonHintsManager; }
		}

		public TLoadManager loadManager
		{
			get { return m_LoadManager; }
		}

		public TUIMenuManager menuManager
		{
			get { return m_UIMenuManager; }
		}

		public TUIButtonsManager uiButtonsManager
		{
			get { return m_UIButtonsManager; }
		}

		public TGameOptionSetting gameOptionSet
		{
			get { return m_GameOptionSet; }
		}


		public TGameScenesManager gameScenes
		{
			get { return m_GameScenesManager; }
		}

		// 这个摄像机是用来描述UI空间位置的
		// 否则的话描述的3D空间的位置
		public Camera uiCamera { get; private set; }

		/// <summary>
		/// Unloads the Main bank loaded in Awake before running the base singleton teardown.
		/// </summary>
		public void OnDestroy()
		{
			AkBankManager.UnloadBank("Main");

			base.OnDestroy();
		}

		/// <summary>
		/// Loads the Main sound bank and subscribes to scene events with anonymous delegates, which
		/// cannot later be removed.
		/// </summary>
		private void Awake()
		{
			m_GuiStyle = new GUIStyle();
            m_GuiStyle.fontSize = 60;
			m_GuiStyle.normal.textColor = new Color(0.5f, 0.5f, 0.5f, 0.1f);

            AkBankManager.LoadBank("Main", false, false);

			// add handler for new scene loaded event
			SceneManager.sceneLoaded += delegate(Scene scene, LoadSceneMode mode)
			{
				// The loading scene itself is excluded from the load log.
				if (!scene.name.Equals("TLoading"))
				{
					Debug.Log(scene.name + "加载完成");
				}
			};

			// add handler for after sceneUnloaded event
			SceneManager.sceneUnloaded += delegate(Scene scene)
				{
					// When any scene other than TLoading finishes unloading, the loader in the
					// scene is told to continue, so unloading a level triggers the next load.
					if (!scene.name.Equals("TLoading"))
					{
						Debug.Log(scene.name + "卸载完成");
						
						TLoading tloading = FindObjectOfType<TLoading>();
						if (tloading != null)
						{
							tloading.Load();
						}
					}
				};
		}

		/// <summary>
		/// Version is set from the scene manager's save-data version, and only when version.txt
		/// exists under StreamingAssets; it needs m_GameScenesManager to be set, which is why
		/// AddGameScenesManager calls this after creating it.
		/// </summary>
		private void ReadBuildVersion()
		{
			var path = Path.Combine(Application.streamingAssetsPath, "version.txt");
			if (File.Exists(path))
			{
				var str = File.ReadAllText(path);
				var save = m_GameScenesManager.GetSaveDataVersion();
				Version = save;
				
			}
		}

		/// <summary>
		/// Must run before any Add method, since all of them instantiate under m_Canvas.
		/// </summary>
		public void init()
		{
			m_Canvas = GameObject.FindWithTag("UICanvas");
			// With a Screen Space - Camera canvas the canvas's own camera is the UI camera; in any
			// other render mode Camera.main is used.
			uiCamera = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : Camera.main;
			AddBorder();

			TSoundRelationship.Prepare();
		}

		public void AddMenu(bool callMenu = false)
		{
			// Searches the whole scene for an existing menu manager, not only the canvas, and
			// instantiates the prefab at index 30 only when none is found.
			m_UIMenuManager = FindObjectOfType<TUIMenuManager>();
			if (m_UIMenuManager != null)
			{
				m_Menu = m_UIMenuManager.gameObject;
			}
			else
			{
				var prefab = Resources.Load("Common/UIMenu") as GameObject;
				m_Menu = Instantiate(prefab, m_Canvas.transform);
				m_Menu.transform.SetSiblingIndex(kMenuIndex);
				m_Menu.name = "UIMenu";

				m_UIMenuManager = m_Menu.GetComponent<TUIMenuManager>();
			}

			// Listener registration is opt-in, so a reused menu is not registered again unless the
			// caller asks.
			if (callMenu)
			{
				m_UIMenuManager.RegisterMenuListener();
			}
        }

		public void RemoveMenu()
		{
			if (m_Menu != null)
			{
				Destroy(m_Menu);
			}
		}

		/// <summary>
		/// Reuses a canvas child named UIBorder if one exists; otherwise the border is created at
		/// index 99, above every panel except the saving icon.
		/// </summary>
		public void AddBorder()
		{
			var border = m_Canvas.transform.Find("UIBorder");

			if (border != null)
			{
				m_Border = border.gameObject;
			}
			else
			{
				var prefab = Resources.Load("Common/UIBorder") as GameObject;
				m_Border = Instantiate(prefab, m_Canvas.transform);
				m_Border.name = "UIBorder";
				m_Border.transform.SetSiblingIndex(kBorder);
			}
		}

		/// <summary>
		/// A freshly created saving icon starts hidden and white; an existing UISaving child keeps
		/// whatever state it has.
		/// </summary>
		public void AddSaving()
		{
			var Saving = m_Canvas.transform.Find("UISaving");
			if (Saving != null)
			{
				m_Saving = Saving.gameObject;
				savingImage = m_Saving.GetComponent<Image>();
			}
			else
			{
				var prefab = Resources.Load("Common/UISaving") as GameObject;
				m_Saving = Instantiate(prefab, m_Canvas.transform);
				m_Saving.name = "UISaving";
				m_Saving.transform.SetSiblingIndex(kSaving);

				savingImage = m_Saving.GetComponent<Image>();
				savingImage.enabled = false;
				savingImage.color = Color.white;
			}
		}

		/// <summary>
		/// Looks for an existing timeline manager anywhere under the canvas before creating one at
		/// index 12.
		/// </summary>
		public void AddTimeline()
		{
			m_UITimelineManager = m_Canvas.transform.GetComponentInChildren<TUITimelineManager>();
			if (m_UITimelineManager != null)
			{
				m_Timeline = m_UITimelineManager.gameObject;
			}
			else
			{
				var prefab = Resources.Load("Common/UITimeline") as GameObject;
				m_Timeline = Instantiate(prefab, m_Canvas.transform);
				m_Timeline.name = "UITimeline";
				m_Timeline.transform.SetSiblingIndex(kTimelineIndex);

				m_UITimelineManager = m_Timeline.GetComponent<TUITimelineManager>();
			}
		}

		public void RemoveTimeline()
		{
			if (m_Timeline != null)
			{
				Destroy(m_Timeline);
			}
		}


		/// <summary>
		/// A newly created bag has toggleBagEnabled set; a reused one keeps its flag.
		/// </summary>
		public void AddBag()
		{
			m_UIBagManager = m_Canvas.transform.GetComponentInChildren<TUIBagManager>();
			if (m_UIBagManager != null)
			{
				m_Bag = m_UIBagManager.gameObject;
			}
			else
			{
				var prefab = Resources.Load("Common/UIBag") as GameObject;
				m_Bag = Instantiate(prefab, m_Canvas.transform);
				m_Bag.name = "UIBag";

				m_UIBagManager = m_Bag.GetComponent<TUIBagManager>();
				m_UIBagManager.toggleBagEnabled = true;
			}

			// The index is applied in both branches, so a reused bag is also moved to 12.
			m_Bag.transform.SetSiblingIndex(kBagIndex);
		}

		public void RemoveBag()
		{
			if (m_Bag != null)
			{
				Destroy(m_Bag);
			}
		}

		/// <summary>
		/// These Add methods check the cached field rather than the canvas, so they create the
		/// panel only once until Remove destroys it and Unity reports the field as null.
		/// </summary>
		public void AddBack()
		{
			if (m_Back == null)
			{
				var prefab = Resources.Load("Common/UIBack") as GameObject;
				m_Back = Instantiate(prefab, m_Canvas.transform);
				m_Back.name = "UIBack";
				m_Back.transform.SetSiblingIndex(kBackIndex);

				m_UIBackManager = m_Back.GetComponent<TUIBackManager>();
                // The back panel starts hidden.
                m_UIBackManager.HideBack();  //默认隐藏，分关需求
            }
		}

		public void RemoveBack()
		{
			if (m_Back != null)
			{
				Destroy(m_Back);
			}
		}

		public void AddUIHints()
		{
			if (m_UIHints == null)
			{
				var prefab = Resources.Load("Common/UIHints") as GameObject;
				m_UIHints = Instantiate(prefab, m_Canvas.transform);
				m_UIHints.name = "UIHints";
				m_UIHints.transform.SetSiblingIndex(kHintIndex);
				m_UIHintsManager = m_UIHints.GetComponent<TUIHintsManager>();
			}
		}

		public void RemoveUIHints()
		{
			if (m_UIHints != null)
			{
				Destroy(m_UIHints);
			}
		}

		public void AddInteractHints()
		{
			if (m_InteractHints == null)
			{
				var prefab = Resources.Load("Common/InteractHints") as GameObject;
				m_InteractHints = Instantiate(prefab, m_Canvas.transform);
				m_InteractHints.name = "InteractHints";
				m_InteractHints.transform.SetSiblingIndex(kInteractHintsIndex);
				m_InteractHintsManager = m_InteractHints.GetComponent<TInteractHintsManager>();
			}
		}

		public void RemoveInteractHints()
		{
			if (m_InteractHints != null)
			{
				Destroy(m_InteractHints);
			}
		}

		public void AddButtonHints()
		{
			if (m_ButtonHints == null)
			{
				var prefab = Resources.Load("Common/ButtonHints") as GameObject;
				m_ButtonHints = Instantiate(prefab, m_Canvas.transform);
				m_ButtonHints.name = "ButtonHints";
				m_ButtonHints.transform.SetSiblingIndex(kButtonHintsIndex);
				m_ButtonHintsManager = m_ButtonHints.GetComponent<TButtonHintsManager>();
			}
		}

		public void RemoveButtonHints()
		{
			if (m_ButtonHints != null)
			{
				Destroy(m_ButtonHints);
			}
		}

		/// <summary>
		/// Always instantiates a new load panel, with no reuse check, and places it at index 50,
		/// above the menu at 30.
		/// </summary>
		public void AddLoad()
		{
			var prefab = Resources.Load("Common/UILoad") as GameObject;
			m_Load = Instantiate(prefab, m_Canvas.transform);
			//修复子对象总是出现脚本丢失，原因是Destory(m_Back)并且直接GC引起的
			m_Load.transform.SetSiblingIndex(kLoadIndex);
			m_Load.name = "UILoad";

			m_LoadManager = m_Load.GetComponent<TLoadManager>();
		}

		public void RemoveLoad()
		{
		}

		public void AddUIButtons()
		{
			if (m_UIButtons == null)
			{
				var prefab = Resources.Load("Common/UIButtons") as GameObject;
				m_UIButtons = Instantiate(prefab, m_Canvas.transform);
				m_UIButtons.name = "UIButtons";

				m_UIButtonsManager = m_UIButtons.GetComponent<TUIButtonsManager>();
			}
		}

		/// <summary>
		/// Clears the manager reference too, so uiButtonsManager returns null afterwards.
		/// </summary>
		public void RemoveButtons()
		{
			if (m_UIButtons != null)
			{
				m_UIButtonsManager = null;
				Destroy(m_UIButtons);
			}
		}

		/// <summary>
		/// Always creates a new option panel and calls Load on it immediately, so gameOptionSet
		/// holds loaded values as soon as this returns.
		/// </summary>
		public void AddGameOptionSetting()
		{
			var prefab = Resources.Load("Common/OptionSetting") as GameObject;
			m_OptionSet = Instantiate(prefab, m_Canvas.transform);
			m_OptionSet.name = "OptionSetting";

			m_GameOptionSet = m_OptionSet.GetComponent<TGameOptionSetting>();
			m_GameOptionSet.Load();
		}

		public void RemoveGameOptionSetting()
		{
			if (m_OptionSet != null)
			{
				m_GameOptionSet = null;
				Destroy(m_OptionSet);
			}
		}

		/// <summary>
		/// Always creates a new GameScenes object, then reads the version, which depends on the
		/// manager just assigned.
		/// </summary>
		public void AddGameScenesManager()
		{
			var prefab = Resources.Load("Common/GameScenes") as GameObject;
			m_GameScenes = Instantiate(prefab, m_Canvas.transform);
			m_GameScenes.name = "GameScenes";

			m_GameScenesManager = m_GameScenes.GetComponent<TGameScenesManager>();
			
			// 读取BuildVersion
			ReadBuildVersion();
		}

		public void RemoveGameScenesMananger()
		{
			if (m_GameScenes != null)
			{
				m_GameScenesManager = null;
				Destroy(m_GameScenes);
			}
		}

		/// <summary>
		/// Coroutine: each missing component is added to the main camera, so running it again on
		/// the same camera adds nothing twice, but leftDir is set true on every run.
		/// </summary>
		public IEnumerator AddCameraComponents()
		{
			// waiting until camera object instantiated
			yield return null;

			if (Camera.main != null)
			{
				var gamma = Camera.main.GetComponent<GammaCorrectionEffect>();
				if (gamma == null)
				{
					gamma = Camera.main.gameObject.AddComponent<GammaCorrectionEffect>();
					if (gamma != null)
					{
						gamma.shader = Shader.Find("TOS/Gamma Effect");
					}
				}

				var cameraScreen = Camera.main.GetComponent<TCameraScreenAdapter>();
				if (cameraScreen == null)
				{
					cameraScreen = Camera.main.gameObject.AddComponent<TCameraScreenAdapter>();
				}
				// 加载相机光变
				CameraMaterialChange cameraMaterial = Camera.main.GetComponent<CameraMaterialChange>();
				if (cameraMaterial == null)
				{
					cameraMaterial = Camera.main.gameObject.AddComponent<CameraMaterialChange>();
				}
				// 调整成正常从左到右的效果
				cameraMaterial.leftDir = true;
			}

			// When uiCamera is the same object as Camera.main, the gamma effect added above is
			// already present and this block is skipped.
			if (uiCamera && uiCamera.GetComponent<GammaCorrectionEffect>() == null)
			{
				var gamma = uiCamera.gameObject.AddComponent<GammaCorrectionEffect>();
				if (gamma != null)
				{
					gamma.shader = Shader.Find("TOS/Gamma Effect");
				}
			}
		}

		/// <summary>
		/// Places a TimelineMask child at index 10, between the back panel at 9 and the bag and
		/// timeline at 12.
		/// </summary>
		public void InitTimelineMask()
		{
			var x = GameObject.FindGameObjectWithTag("UICanvas");
			if (x != null)
			{
				var tTimelineMask = x.transform.Find("TimelineMask");
				if (tTimelineMask != null)
				{
					tTimelineMask.SetSiblingIndex(kTimelineMask);
				}
			}
		}

		//防止切换场景时出现模型闪烁问题
		public void AddBlankScreenMask()
		{
			// Always creates a new mask and leaves it hidden until EnableBlackScreenMask(true).
			var prefab = Resources.Load("Common/UIBlankMask") as GameObject;
			m_BlankMask = Instantiate(prefab, m_Canvas.transform);
			m_BlankMask.name = "BlankMask";

			blankScreenImage = m_BlankMask.GetComponent<Image>();
			EnableBlackScreenMask(false);
		}
		
		/// <summary>
		/// Does nothing when no mask image has been set up or when it has been destroyed.
		/// </summary>
		public void EnableBlackScreenMask(bool enabled)
		{
			if (blankScreenImage)
			{
				blankScreenImage.enabled = enabled;
			}
		}

		/// <summary>
		/// Fades the saving icon in, blinks it at least three times and for as long as the
		/// serialization service reports a write in progress, then fades out and hides it. It uses
		/// unscaled time, so it keeps running when the game's time scale is zero.
		/// </summary>
		IEnumerator SavingProcess()
		{
			//wait until complete last process
			while (bSavingProcess)
			{
				yield return null;
			}

			Debug.Log("[StartSavingProcess]");

			bSavingProcess = true;

			//fade in
			var color = new Color(1f, 1f, 1f, 0f);
			savingImage.color = color;
			savingImage.enabled = true;
			// At 5 alpha per second a full fade from 0 to 1 takes 0.2 s; each blink is delay, fade
			// out, delay, fade in, about 0.8 s, so a quick save shows for about 0.2 + 3 × 0.8 +
			// 0.2 + 0.2 = 3.0 s.
			float fadeSpeed = 5; // 5(0.2秒) 15（0.06秒）
			float delayTime = 0.2f;
			// Holds one frame at alpha 0 before the first increment.
			yield return null;
			while (true)
			{
				color.a += fadeSpeed * Time.unscaledDeltaTime;
				if (color.a >= 1.0f)
				{
					color.a = 1.0f;
					savingImage.color = color;
					break;
				}
				else
				{
					savingImage.color = color;
					yield return null;
				}
			}

			//wait and blink
			var blinkCount = 0;
			var waitTimer = 0f;
			// The blink count only sets the minimum; a write still in progress keeps the loop
			// going past three blinks.
			while (Singleton<TSceneDataSerializationService>.instance.inWriteProcess || blinkCount < 3)
			{
				blinkCount++;
				Debug.Log("[SavingProcess]blinkCount: " + blinkCount + "; inWriteProcess: " +
				          Singleton<TSceneDataSerializationService>.instance.inWriteProcess);
				//delay
				waitTimer = 0f;
				while (waitTimer < delayTime)
				{
					waitTimer += Time.unscaledDeltaTime;
					yield return null;
				}

				//fade out
				while (true)
				{
					color.a -= fadeSpeed * Time.unscaledDeltaTime;
					if (color.a <= 0f)
					{
						color.a = 0f;
						savingImage.color = color;
						break;
					}
					else
					{
						savingImage.color = color;
						yield return null;
					}
				}

				//delay
				waitTimer = 0f;
				while (waitTimer < delayTime)
				{
					waitTimer += Time.unscaledDeltaTime;
					yield return null;
				}

				//fade in
				while (true)
				{
					color.a += fadeSpeed * Time.unscaledDeltaTime;
					if (color.a >= 1.0f)
					{
						color.a = 1.0f;
						savingImage.color = color;
						break;
					}
					else
					{
						savingImage.color = color;
						yield return null;
					}
				}
			}

			//delay
			waitTimer = 0f;
			// Reached with alpha at 1, since each blink ends fully faded in.
			while (waitTimer < delayTime)
			{
				waitTimer += Time.unscaledDeltaTime;
				yield return null;
			}

			//fade out
			while (true)
			{
				color.a -= fadeSpeed * Time.unscaledDeltaTime;
				if (color.a <= 0f)
				{
					color.a = 0f;
					savingImage.color = color;
					savingImage.enabled = false;
					break;
				}
				else
				{
					savingImage.color = color;
					yield return null;
				}
			}

			// Releases any SavingProcess run that is waiting in its first loop.
			bSavingProcess = false;

			Debug.Log("[EndSavingProcess]");
		}

		/// <summary>
		/// Coroutines belong to this component, so the animation stops if this object is disabled
		/// or destroyed.
		/// </summary>
		public void ShowSavingIcon()
		{
			StartCoroutine(SavingProcess());
		}

        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
				// Restores output to the option volume times ten, for example 8 becomes 80, and
				// sets it to 0 when focus is lost; it needs AddGameOptionSetting to have run so
				// gameOptionSet is not null.
				AkSoundEngine.SetRTPCValue(TConstants.WwiseStopAudioOutputKey, (float)gameOptionSet.audioVolume * 10);
            }
            else
            {
				AkSoundEngine.SetRTPCValue(TConstants.WwiseStopAudioOutputKey, 0);
            }
        }
    }
}
