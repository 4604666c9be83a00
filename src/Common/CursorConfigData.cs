using UnityEngine;

namespace Assets.Scripts.Common
{
    // Per-object cursor override looked up by TCursorManager.
    public class CursorConfigData : MonoBehaviour
    {
        public CursorConfiguration[] cursors;

        void Awake()
        {
            for (int i = 0; i < cursors.Length; i++)
            {
                cursors[i].typesFlag = 0;
                for (int j = 0; j < cursors[i].types.Length; j++)
                {
                    cursors[i].typesFlag |= 1 << (int)cursors[i].types[j];
                }
            }
        }

        public CursorConfiguration GetCursorConfigByStateType(int typesFlag)
        {
            for (int i = 0; i < cursors.Length; i++)
            {
                if ((cursors[i].typesFlag & typesFlag) != 0)
                {
                    return cursors[i];
                }
            }
            return null;
        }
    }
}
