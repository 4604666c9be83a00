/*
 * Runs in each scene's BootObj Awake to set up global UI and managers. On the first boot, which it
 * detects by gameOptionSet still being null, it builds the shared managers in a fixed order. On
 * later scenes it replaces the scene-bound menu and load objects and turns off UI operate mode
 * instead. In both cases it then rebinds the main camera, resets the scene data manager, and adds
 * hints and buttons for level scenes.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// 场景启动对象(BootObj)：首次启动时建立全局UI与管理器，每个场景再加上所需的界面
    /// </summary>
    public class TBoot : MonoBehaviour
    {
        private void Awake()
        {
            string sceneName = gameObject.scene.name;   // 首个场景的BootObj会移入DontDestroyOnLoad
            TUIManager uiManager = TMonoSingleton<TUIManager>.instance;
            // AddGameOptionSetting further down fills gameOptionSet, so the null check also marks
            // whether first-time setup has already run.
            if (uiManager.gameOptionSet == null)
            {
                // Common/TOSGlobal：UI画布、UI相机、EventSystem
                if (Singleton<TGlobal>.instance != null)
                {
                    DontDestroyOnLoad(GameObject.Find("BootObj"));
                }
                uiManager.init();
                uiManager.AddGameScenesManager();
                TPrefabSingleton<TSceneDataManager>.instance.init();   // 存档加密设置先于读取选项文件
                uiManager.AddGameOptionSetting();
                uiManager.AddBlankScreenMask();
                uiManager.AddSaving();
                uiManager.AddLoad();
                uiManager.AddMenu();
                uiManager.AddTimeline();
                uiManager.AddBag();     // 交互管理的返回/背包操作在每个场景都会用到
                uiManager.AddBack();
                TPrefabSingleton<TInputManager>.GetInstance();
                TMonoSingleton<TInteractManager>.instance.init();
                Instantiate(Resources.Load("Common/UICursor") as GameObject, uiManager.canvas.transform);   // 自定义光标(TCursorManager)
            }
            else
            {
                // 菜单与加载遮罩属于场景：重新建立（TUIMenuManager.Awake 复位菜单，TLoadManager.Awake 淡入并恢复输入）
                uiManager.menuManager.HideMenuAllChildLevel();
                // DestroyImmediate, not Destroy, removes the old objects before AddLoad and
                // AddMenu create their replacements within this same Awake.
                DestroyImmediate(uiManager.menuManager.gameObject);
                DestroyImmediate(uiManager.loadManager.gameObject);
                uiManager.AddLoad();
                uiManager.AddMenu();
                TPrefabSingleton<TInputManager>.instance.uiOperateMode = false;
            }

            uiManager.UpdateMainCamera();
            uiManager.StartCoroutine(uiManager.AddCameraComponents());
            // Destroying and re-initialising clears scene data on every boot, including the first,
            // where init has already run once above.
            TPrefabSingleton<TSceneDataManager>.instance.destroy();
            TPrefabSingleton<TSceneDataManager>.instance.init();

            // 关卡场景：菜单监听、提示、按钮
            if (System.Array.IndexOf(uiManager.gameScenes.activeSceneNames, sceneName) >= 0)
            {
                uiManager.AddMenu(true);
                uiManager.AddUIHints();
                uiManager.AddInteractHints();
                uiManager.AddButtonHints();
                uiManager.AddUIButtons();
            }
        }
    }
}
