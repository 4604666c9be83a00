/*
 * Jumps a Player-tagged collider that enters the trigger while facing nextJumpPoint: a coroutine
 * turns it, disables its NavMeshAgent and carries it along a parabolic arc over jumpTime seconds.
 * EndJump, run at the arc's end or from OnDisable mid-jump, puts back the agent's earlier enabled
 * state and clears the flags.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
    /// <summary>
    /// 起跳点触发器：玩家朝着落点走进触发区时跳到nextJumpPoint
    /// </summary>
    public class JumpPlatformTrigger : MonoBehaviour
    {
        public float jumpHeight = 0.5f;
        public float jumpTime = 0.6f;
        public float faceThreshold = 0.5f;

        /// <summary>
        /// Static, so one jump from any trigger blocks every trigger until EndJump runs.
        /// </summary>
        private static bool jumping;

        private NavMeshAgent jumpAgent;
        private bool jumpAgentEnabled;
        private bool jumpInProgress;

        public Vector3 nextJumpPoint { get; set; }

        void OnTriggerEnter(Collider other)
        {
            if (jumping || !other.CompareTag("Player") || nextJumpPoint == Vector3.zero)
            {
                return;
            }
            Vector3 jumpDir = nextJumpPoint - other.transform.position;
            jumpDir.y = 0;
            // The dot product with the flat unit direction is the cosine of the angle, so 0.5
            // accepts the player facing up to 60 degrees away from the target.
            if (Vector3.Dot(other.transform.forward, jumpDir.normalized) >= faceThreshold)
            {
                StartCoroutine(JumpProcess(other.transform, jumpDir));
            }
        }

        IEnumerator JumpProcess(Transform player, Vector3 jumpDir)
        {
            jumping = true;
            jumpAgent = player.GetComponent<NavMeshAgent>();
            jumpAgentEnabled = jumpAgent && jumpAgent.enabled;
            jumpInProgress = true;
            if (jumpAgent)
            {
                jumpAgent.enabled = false;
            }
            player.rotation = Quaternion.LookRotation(jumpDir);
            Vector3 startPos = player.position;
            Vector3 endPos = nextJumpPoint;
            for (float time = 0; time < jumpTime; time += Time.deltaTime)
            {
                float ratio = time / jumpTime;
                // The lift 4·h·r·(1−r) is 0 at both ends and peaks at jumpHeight when r = 0.5
                // (4·0.5·0.5·0.5 = 0.5 with the default height).
                player.position = Vector3.Lerp(startPos, endPos, ratio) + Vector3.up * (4.0f * jumpHeight * ratio * (1.0f - ratio));
                yield return null;
            }
            // The loop exits before ratio reaches 1, so the player is set exactly on the end point
            // here.
            player.position = endPos;
            EndJump();
        }

        void OnDisable()
        {
            // A jump stopped partway (as deactivating the object stops the coroutine) would
            // otherwise leave the static flag set and block all later jumps.
            if (jumpInProgress)
            {
                EndJump();
            }
        }

        void EndJump()
        {
            if (jumpAgent)
            {
                jumpAgent.enabled = jumpAgentEnabled;
            }
            jumping = false;
            jumpInProgress = false;
        }
    }
}
