/*
 * Creates the global TOSGlobal object from a Resources prefab when the singleton initializes and
 * parents it under a BootObj object.
 */
namespace Assets.Scripts.Common
{
    using UnityEngine;

    public class TGlobal : Singleton<TGlobal>
    {
        private GameObject m_TOSGlobal;

        public override void Init()
        {
            Object obj = Resources.Load("Common/TOSGlobal");
            m_TOSGlobal = Object.Instantiate(obj) as GameObject;
            m_TOSGlobal.name = "TOSGlobal";
            // GameObject.Find returns only an active object with that name; if none is found a new
            // BootObj is created, so the instance always gets a parent.
            var bootObj = GameObject.Find("BootObj");
            if (bootObj != null)
            {
                m_TOSGlobal.transform.parent = bootObj.transform;
            }
            else
            {
                bootObj = new GameObject("BootObj");
                m_TOSGlobal.transform.parent = bootObj.transform;
            }

        }
        public override void UnInit()
        {

        }
    }
}
