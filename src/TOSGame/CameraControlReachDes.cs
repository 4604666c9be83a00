/*
 * A camera state that moves the camera's tracked point from where it was on entry to the target's
 * destination over outRadiusAccTime seconds. OnEnter recovers that starting point by removing
 * transVec and yOffset from the camera position. Each OnUpdate places the camera at the
 * interpolated point with the same offsets added back.
 */
using UnityEngine;
using TOSGame;
using TOSSystem;

namespace TOSGame
{
    public class CameraControlReachDes : State<CameraControlReachDes>
    {
        private CameraControl controller;
        private Counter stateDuration;
        private Vector3 originalPos;
        public override void OnEnter(BaseState prev)
        {
            controller = manager.GetComponent<CameraControl>();
            // Inverse of the placement in OnUpdate, so the first frame starts exactly where the
            // camera already is.
            originalPos = manager.transform.position - controller.transVec - new Vector3(0, controller.yOffset, 0);
            float distance = (originalPos - controller.target.destination).sqrMagnitude;
            
            stateDuration = new Counter(controller.outRadiusAccTime);
            
        }

        public override void OnUpdate()
        {
            
            stateDuration.Tick(Time.deltaTime);
            // Clamped at 1, so the camera settles on the destination and stays there. The
            // destination is read every frame, so a moving target is followed. Example: halfway
            // through, the camera sits midway between the start and the current destination.
            float tPercent = Mathf.Min(1, stateDuration.Percent());

            Vector3 currTargetPos = Vector3.Lerp(originalPos, controller.target.destination, tPercent);
            currTargetPos.y += controller.yOffset;
            manager.transform.position = currTargetPos + controller.transVec;
        }

        public override void OnExit(BaseState next)
        {


        }

    }
}
