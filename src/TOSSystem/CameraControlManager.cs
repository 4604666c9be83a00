using UnityEngine;

namespace TOSSystem
{
    /// <summary>
    /// Start and Update are empty, so it does no per-frame work.
    /// </summary>
    public class CameraControlManager : MonoSingleton<CameraControlManager>
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
