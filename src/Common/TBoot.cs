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
            TUIManager uiManager = TMonoSingleton<TUIManager>.instance;
            if (uiManager.gameOptionSet == null)
            {
                // Common/TOSGlobal：UI画布、UI相机、EventSystem
                if (Singleton<TGlobal>.instance != null)
                {
                    DontDestroyOnLoad(GameObject.Find("BootObj"));
                }
                uiManager.init();
                uiManager.AddGameScenesManager();
                uiManager.AddGameOptionSetting();
                uiManager.AddBlankScreenMask();
                uiManager.AddSaving();
                uiManager.AddLoad();
                uiManager.AddMenu();
                uiManager.AddTimeline();
                TPrefabSingleton<TInputManager>.GetInstance();
                TMonoSingleton<TInteractManager>.instance.init();
            }

            uiManager.UpdateMainCamera();
            uiManager.StartCoroutine(uiManager.AddCameraComponents());
            TPrefabSingleton<TSceneDataManager>.instance.destroy();
            TPrefabSingleton<TSceneDataManager>.instance.init();

            // 关卡场景：菜单监听、背包、返回、提示、按钮
            if (System.Array.IndexOf(uiManager.gameScenes.activeSceneNames, gameObject.scene.name) >= 0)
            {
                uiManager.AddMenu(true);
                uiManager.AddBag();
                uiManager.AddBack();
                uiManager.AddUIHints();
                uiManager.AddInteractHints();
                uiManager.AddButtonHints();
                uiManager.AddUIButtons();
            }
        }
    }
}
