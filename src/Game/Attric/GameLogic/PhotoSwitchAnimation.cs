/*
 * Marks a waypoint where walking plays a one-shot animation and hands over to another frame.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class PhotoSwitchAnimation : MonoBehaviour
    {
        public Transform wayPoint;
        public string switchAnimName;
        public PhotoFrameEffect nextPhotoFrame = null;
    }
}
