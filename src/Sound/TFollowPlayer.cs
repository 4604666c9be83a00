/*
 * Moves this object to the target's position plus offset after each frame's movement. With no
 * target it looks up a PlayerMoveCommonController and, finding none, skips the frame and tries
 * again next LateUpdate.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Sound
{
    // 跟随玩家的声音监听载体
    public class TFollowPlayer : MonoBehaviour
    {
        public Transform target;
        public Vector3 offset;

        void LateUpdate()
        {
            if (target == null)
            {
                PlayerMoveCommonController player = FindObjectOfType<PlayerMoveCommonController>();
                if (player == null)
                {
                    return;
                }
                target = player.transform;
            }
            transform.position = target.position + offset;
        }
    }
}
