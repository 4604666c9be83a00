/*
 * Holds the waypoints of an exit walk and the frame entered afterwards.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class PhotoLeaveRoute : MonoBehaviour
    {
        public PhotoFrameEffect nextPhotoFrame;
        public Transform[] wayPoints = new Transform[0];
    }
}
