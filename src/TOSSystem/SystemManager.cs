/*
 * Finds and caches the UIManager among its children on first use, and polls touches once per
 * frame.
 */
using UnityEngine;

namespace TOSSystem
{
    // 场景中 "SystemManager" 对象上的组件，子对象 "UIManager" 挂旧版背包界面
    public class SystemManager : MonoBehaviour
    {
        private UIManager m_UIManager;

        public UIManager uiManager
        {
            get
            {
                // Unity's null check also counts a destroyed component as null, so a destroyed
                // UIManager is looked up again.
                if (m_UIManager == null)
                {
                    m_UIManager = GetComponentInChildren<UIManager>();
                }
                return m_UIManager;
            }
        }

        // 每帧读取一次触摸（鼠标模拟触摸），供旧版背包界面使用
        void Update()
        {
            CrossPlatformInput.ImmediateGetTouches();
        }
    }
}
