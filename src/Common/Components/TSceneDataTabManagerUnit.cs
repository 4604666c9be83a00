/*
 * Snapshots a TabControllerManager's selected tab and three enable flags, writes them back, and
 * checks whether the live component still matches. Each method casts the target, handles these
 * fields first and then hands over to the base unit.
 */
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataTabManagerUnit : TSceneDataComponentUnit
    {
        /// <summary>
        /// -1 means no tab was recorded.
        /// </summary>
        public int curSelTabIndex = -1;
        public bool enableTabManager;
        public bool enableTabPageController;
        public bool enableInputProcess;

        public override void Extract(UnityEngine.Component target)
        {
            TabControllerManager tabManager = target as TabControllerManager;
            curSelTabIndex = tabManager.curSelTabIndex;
            enableTabManager = tabManager.enableTabManager;
            enableTabPageController = tabManager.enableTabPageController;
            enableInputProcess = tabManager.enableInputProcess;
            base.Extract(target);
        }

        public override void Restore(UnityEngine.Component target)
        {
            TabControllerManager tabManager = target as TabControllerManager;
            tabManager.enableTabManager = enableTabManager;
            // Skipping -1 keeps the manager's current tab instead of writing an invalid index.
            // Compare still reports a mismatch when -1 was stored and a tab is now selected.
            if (curSelTabIndex != -1)
            {
                tabManager.curSelTabIndex = curSelTabIndex;
            }
            tabManager.enableTabPageController = enableTabPageController;
            tabManager.enableInputProcess = enableInputProcess;
            base.Restore(target);
        }

        public override bool Compare(UnityEngine.Component target)
        {
            TabControllerManager tabManager = target as TabControllerManager;
            if (tabManager.curSelTabIndex != curSelTabIndex || tabManager.enableTabManager != enableTabManager
                || tabManager.enableTabPageController != enableTabPageController || tabManager.enableInputProcess != enableInputProcess)
            {
                return false;
            }
            return base.Compare(target);
        }
    }
}
