/*
 * Wraps the inspector-set cursor list in a CursorConfigurations built during Awake. Lookups by
 * state flag go straight to that object, so they only work once Awake has run.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    // Per-object cursor override looked up by TCursorManager.
    public class CursorConfigData : MonoBehaviour
    {
        public CursorConfiguration[] cursors;

        private CursorConfigurations m_Configs;

        void Awake()
        {
            m_Configs = new CursorConfigurations { cursors = cursors };
            m_Configs.Init();
        }

        public CursorConfiguration GetCursorConfigByStateType(int typesFlag)
        {
            return m_Configs.GetCursorConfigByStateType(typesFlag);
        }
    }
}
