/*
 * Holds the ordered waypoints a character walks when entering its frame.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class PhotoMoveRoute : MonoBehaviour
    {
        public Transform[] wayPoints = new Transform[0];
    }
}
