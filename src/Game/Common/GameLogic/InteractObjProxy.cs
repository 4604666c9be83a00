using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// this class is for PickupItem, transfer the InteractObject message to PickupItem.
    /// Note: the PickupItem interaction point must same as InteractObject
    /// </summary>
    public class InteractObjProxy : MonoBehaviour
    {
        public InteractObjectEx interactObject;
        /// <summary>
        /// Target that receives the forwarded interaction messages; the proxy has no logic of its
        /// own.
        /// </summary>
        public Transform proxyPos;

        // Use this for initialization
        void Start()
        {
        }
    } 
}
