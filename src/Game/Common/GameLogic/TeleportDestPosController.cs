/*
 * Moves a player character to destPoint's position and facing as a scripted teleport move, driven
 * by coroutines. The process raises the animator's teleportPos flag, waits until the animator
 * reaches the TeleportPos state, then moves the player with its NavMeshAgent switched off.
 * Destinations more than 1 unit away horizontally use three phases: turn toward the target, walk
 * there while blending the height, then turn to the final facing. Nearer destinations turn and
 * slide at the same time. isCoroutineExited is false while the process runs, and
 * StopTeleportProcess halts it and clears the animator flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class TeleportDestPosController : MonoBehaviour
    {
        public Transform                    destPoint;

        [Range(0.01f, 1.0f)]
        public float                        moveSpeed = 0.02f;
        [Range(1f, 180f)]
        public float                        rotSpeed = 6.0f;

        /// <summary>
        /// Walking speed in units per second and turning speed in degrees per second. These set the
        /// timing of every phase below.
        /// </summary>
        [Range(0.5f, 10f)]
        public float                        moveSpeedPerSec = 1.0f;
        [Range(30f, 3600f)]
        public float                        rotSpeedPerSec  = 180.0f;

        /// <summary>
        /// True when no teleport is running. It is set false when TeleportPosProcess starts and
        /// true once it finishes.
        /// </summary>
        protected bool                      isCoroutineExited = true;
        protected GameObject                gamePlayer;

        public bool CheckCoroutineExited()
        {
            return isCoroutineExited;
        }

        public void SetPlayer(GameObject player)
        {
            this.gamePlayer = player;
        }

        protected IEnumerator TeleportProcess(GameObject player)
        {
            // A null player makes this a no-op. The facing passed on is destPoint's right axis,
            // not its forward axis.
            if (player != null) {
                Animator animator = player.GetComponent<Animator>();
                animator.SetFloat("sideSpeed", 0f);
                yield return StartCoroutine(WaitForTeleportState(animator));
                yield return StartCoroutine(TeleportPlayerPosition(player, destPoint.position, destPoint.rotation * Vector3.right));
            }
        }

        private IEnumerator TeleportPosProcess(GameObject player)
        {
            isCoroutineExited = false;
            // A null argument keeps the player set by an earlier SetPlayer call.
            if (player != null)
                SetPlayer(player);
            yield return StartCoroutine(TeleportProcess(gamePlayer));
            isCoroutineExited = true;
        }

        public void StartTeleportProcess(GameObject player)
        {
            StartCoroutine(TeleportPosProcess(player));
        }

        public void StopTeleportProcess()
        {
            // This halts every coroutine started by this component, including the nested ones. The
            // teleport flag is cleared only if the animator is already in TeleportPos.
            StopAllCoroutines();
            isCoroutineExited = false;
            if (gamePlayer != null)
            {
                Animator anim = gamePlayer.GetComponent<Animator>();
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("TeleportPos"))
                    anim.SetBool("teleportPos", false);
                Debug.Log("[StopTeleportProcess]teleportPos: false");
          
            }
            isCoroutineExited = true;
        }

        protected IEnumerator WaitForTeleportState(Animator animator)
        {
            // Sets the flag, then polls once a frame until base layer 0 reports TeleportPos. If
            // the animator sits in Idle with the flag cleared, the flag is set again. A null
            // animator returns at once.
            if (animator != null) {
                animator.SetBool("teleportPos", true);
                Debug.Log("[WaitForTeleportState][Start]teleportPos: true");
                while (true) {
                    AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    if (stateInfo.IsName("TeleportPos"))
                        break;
                    else if (stateInfo.IsName("Idle") && !animator.GetBool("teleportPos")) {
                        animator.SetBool("teleportPos", true);
                        Debug.Log("[WaitForTeleportState][Wait]teleportPos: true");
                    }
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Brings the angle into [0, 180], flipping the axis where needed. Examples: 270 about up
        /// becomes 90 about down, -30 becomes 30 about the flipped axis, and -200 becomes 160 about
        /// the same axis.
        /// </summary>
        private void AdjustAxisAngle(ref float angle, ref Vector3 axis)
        {
            if (angle < 0) {
                if (angle < -180) {
                    angle = angle + 360;
                }
                else {
                    axis = -axis;
                    angle = -angle;
                }
            }
            else if (angle > 180) {
                axis = -axis;
                angle = 360 - angle;
            }
        }

        protected void GetAngleAxisFromDestDir(Transform playerTrans, Vector3 destDir, out float rotAngle, out Vector3 rotAxis)
        {
            // When the target is nearly opposite the current forward (dot below -0.9), the turn is
            // measured from whichever of right or left is nearer the target, and 90 is added for
            // the quarter turn from forward to that side. Example: a target straight behind gives
            // 90 from right, so 180 in total.
            if (Vector3.Dot(playerTrans.forward, destDir) < -0.9f) {
                Vector3 refRot = (Vector3.Dot(playerTrans.right, destDir) < 0f) ? -playerTrans.right : playerTrans.right;
                Quaternion.FromToRotation(refRot, destDir).ToAngleAxis(out rotAngle, out rotAxis);
                AdjustAxisAngle(ref rotAngle, ref rotAxis);
                rotAngle += 90;
            }
            else {
                Quaternion.FromToRotation(playerTrans.forward, destDir).ToAngleAxis(out rotAngle, out rotAxis);
                AdjustAxisAngle(ref rotAngle, ref rotAxis);
            }
        }

        protected IEnumerator TeleportPlayerPosition(GameObject player, Vector3 destPos, Vector3 destDir)
        {
            Vector3 orgPos = player.transform.position;
            // The target height is set aside and the destination flattened to the start height, so
            // distances and directions are horizontal. Height is blended in separately.
            float targetH = destPos.y;
            destPos.y = orgPos.y;
            Vector3 deltaPos = destPos - orgPos;
            Animator animator = player.GetComponent<Animator>();
            // The player's last forward value is the starting point for the forwardSpeed blend, so
            // the animation continues from the current gait.
            float lastRunSpeed = player.GetComponent<PlayerMoveCommonController>().lastForwardValue;

            if (deltaPos.magnitude > 1f) {
                animator.SetFloat("sideSpeed", 0f);
                Vector3 moveDir = deltaPos;
                moveDir.y = 0;
                moveDir.Normalize();
                float rotAngle;
                Vector3 rotAxis;
                GetAngleAxisFromDestDir(player.transform, moveDir, out rotAngle, out rotAxis);

                // A temporary object at the destination, facing along the walk, is used to measure
                // the second turn from the walking direction to the final facing. It is destroyed
                // after one second.
                GameObject tempGO = new GameObject();
                Destroy(tempGO, 1.0f);
                tempGO.transform.position = destPos;
                tempGO.transform.forward = destPos - player.transform.position;
                float rotAngle2;
                Vector3 rotAxis2;
                GetAngleAxisFromDestDir(tempGO.transform, destDir, out rotAngle2, out rotAxis2);

                float curAngle = 0;
                Quaternion orgRot = player.transform.rotation;
                // Planned length of all three phases, used to ease forwardSpeed down near the end.
                // Example: at 180 deg/s and 1 unit/s, turns of 90 and 45 degrees and a 3-unit walk
                // give 0.5 + 0.25 + 3 = 3.75 seconds.
                float totalDuration = rotAngle / rotSpeedPerSec + rotAngle2 / rotSpeedPerSec + deltaPos.magnitude / moveSpeedPerSec;
                float startTime = Time.time;
                player.GetComponent<NavMeshAgent>().enabled = false;
                while (true) {
                    animator.SetFloat("forwardSpeed", Mathf.Lerp(lastRunSpeed, 1f, (Time.time - startTime) / 0.5f));
                    curAngle += rotSpeedPerSec * Time.deltaTime;
                    // Once the accumulated angle passes the target, the rotation snaps to face
                    // moveDir exactly, so there is no overshoot.
                    if (curAngle >= rotAngle) {
                        player.transform.rotation = Quaternion.FromToRotation(Vector3.forward, moveDir);
                        break;
                    }
                    player.transform.rotation = orgRot * Quaternion.AngleAxis(curAngle, rotAxis);
                    yield return null;
                }
                deltaPos.y = 0;
                // Caps the walk at its planned time plus one frame, so the loop ends even if the
                // player never gets within one step of the target.
                float maxMoveTime = deltaPos.magnitude / moveSpeedPerSec + Time.deltaTime;
                float durationHeight = (deltaPos.magnitude / moveSpeedPerSec);
                float tHeight = 0.0f;
                while (true) {
                    tHeight += Time.deltaTime;

                    // forwardSpeed blends in over the first half second and out over the last half
                    // second of totalDuration.
                    if (Time.time - startTime < 0.5f)
                        animator.SetFloat("forwardSpeed", Mathf.Lerp(lastRunSpeed, 1f, (Time.time - startTime) / 0.5f));
                    else if (totalDuration - Time.time + startTime < 0.5f)
                        animator.SetFloat("forwardSpeed", (totalDuration - Time.time + startTime) / 0.5f);

                    float curMoveSpeed = moveSpeedPerSec * Time.deltaTime;
                    deltaPos = destPos - player.transform.position ;
                    // The direction is normalized before y is zeroed, so any height difference
                    // shortens the horizontal step. The height is then overwritten by the lerp
                    // from the start height to the target height.
                    Vector3 dNormal = deltaPos.normalized;
                    deltaPos.y = 0;
                    // On arrival, the position snaps to the destination at the target height.
                    if (deltaPos.magnitude < curMoveSpeed || maxMoveTime <= 0f) {
                        player.transform.position = new Vector3( destPos.x, targetH, destPos.z);
                        break;
                    }
                    player.transform.position += dNormal * curMoveSpeed;
                    player.transform.position = new Vector3(player.transform.position.x,
                        Mathf.Lerp(orgPos.y, targetH, tHeight / durationHeight), 
                        player.transform.position.z);

                    maxMoveTime -= Time.deltaTime;

                    yield return null;
                }
                curAngle = 0;
                orgRot = player.transform.rotation;
                while (true) {
                    // Continues the ramp-down, using the time left in totalDuration.
                    animator.SetFloat("forwardSpeed", (totalDuration - Time.time + startTime) / 0.5f);
                    curAngle += rotSpeedPerSec * Time.deltaTime;
                    if (curAngle >= rotAngle2) {
                        player.transform.rotation = Quaternion.LookRotation(destDir);
                        break;
                    }
                    player.transform.rotation = orgRot * Quaternion.AngleAxis(curAngle, rotAxis2);
                    yield return null;
                }
                // The agent is switched back on only after all three phases end.
                player.GetComponent<NavMeshAgent>().enabled = true;
                animator.SetFloat("forwardSpeed", 0f);
                animator.SetFloat("sideSpeed", 0f);
            }
            else {
                // Short moves turn and slide together. The loop ends only once both position and
                // rotation have matched.
                deltaPos.y = 0f;
                // The sign of the move along the final facing decides whether the blend runs
                // forward or backward.
                float fval = Vector3.Dot(deltaPos, destDir);
                bool posMatch = false;
                bool rotMatch = false;

                float rotAngle;
                Vector3 rotAxis;
                GetAngleAxisFromDestDir(player.transform, destDir, out rotAngle, out rotAxis);

                float curAngle = 0;
                Quaternion orgRot = player.transform.rotation;
                float maxMoveTime = deltaPos.magnitude / moveSpeedPerSec + Time.deltaTime;
                // The turn and the slide run in parallel, so the duration is the longer of the
                // two. Example: 90 degrees at 180 deg/s and 0.4 units at 1 unit/s give max(0.5,
                // 0.4) = 0.5 seconds.
                float totalDuration = Mathf.Max(rotAngle / rotSpeedPerSec, deltaPos.magnitude / moveSpeedPerSec);
                float startTime = Time.time;
                player.GetComponent<NavMeshAgent>().enabled = false;
                // The peak blend is ±1 scaled by totalDuration/0.5, so shorter moves get a smaller
                // blend. For example, 0.5 seconds gives ±1 and 0.25 seconds gives ±0.5.
                float maxBlendValue = fval >= 0f ? 1.0f : -1.0f;
                maxBlendValue *= (totalDuration / 0.5f);
                float tHeight = 0.0f;
                float durationHeight = (deltaPos.magnitude / moveSpeedPerSec);

                while (true) {
                    tHeight += Time.deltaTime;

                    // forwardSpeed ramps in during the first half of totalDuration and ramps back
                    // down during the second half.
                    if (Time.time - startTime < totalDuration * 0.5f)
                        animator.SetFloat("forwardSpeed", Mathf.Lerp(lastRunSpeed, maxBlendValue, (Time.time - startTime) / 0.25f));
                    else if (totalDuration - Time.time + startTime < totalDuration * 0.5f)
                        animator.SetFloat("forwardSpeed", (maxBlendValue * (totalDuration - Time.time + startTime)) / 0.25f);

                    if (!posMatch) {
                        float curMoveSpeed = moveSpeedPerSec * Time.deltaTime;
                        deltaPos = destPos - player.transform.position;
                        Vector3 dNormal = deltaPos.normalized;
                        deltaPos.y = 0;
                        if (deltaPos.magnitude < curMoveSpeed || maxMoveTime <= 0f) {
                            player.transform.position = new Vector3( destPos.x, targetH, destPos.z);
                            posMatch = true;
                        }
                        else {
                            player.transform.position += dNormal * curMoveSpeed;
                            player.transform.position = new Vector3(player.transform.position.x, 
                                Mathf.Lerp(orgPos.y, targetH, tHeight / durationHeight), 
                                player.transform.position.z);
                        }
                        maxMoveTime -= Time.deltaTime;
                    }
                    if (!rotMatch) {
                        curAngle += rotSpeedPerSec * Time.deltaTime;
                        if (curAngle >= rotAngle) {
                            // The final rotation is set exactly from destDir, so rounding in the
                            // step-wise turn does not remain.
                            player.transform.rotation = Quaternion.LookRotation(destDir);
                            rotMatch = true;
                        }
                        else {
                            player.transform.rotation = orgRot * Quaternion.AngleAxis(curAngle, rotAxis);
                        }
                    }

                    if (posMatch && rotMatch)
                        break;

                    yield return null;
                }
                player.GetComponent<NavMeshAgent>().enabled = true;
                animator.SetFloat("forwardSpeed", 0f);
                animator.SetFloat("sideSpeed", 0f);
            }
        }
    }
}
