/*
 * Moves the player into a grab pose with full-body IK on both hands. StartIKProcess runs the
 * teleport from the base class, fires the "ready to pull" animator trigger, then blends hand
 * effector weights from 0 to 1 toward the link transforms over transIKTime seconds. StopIKProcess
 * blends the weights back to 0, clears the effector targets and returns the animator to idle.
 * isCoroutineExited is false while either sequence runs and true when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
        public class HandIKController : IKTriggerController {
		public GameObject leftHandIKLink;
		public GameObject rightHandIKLink;
		[Range(0.1f, 5.0f)]
		public float transIKTime = 0.5f;

		private float transIKSpeedPerSecond;

		private void Start() {
			// Blend rate per second; with the default 0.5 seconds it is 2, so a full blend takes
			// about 30 frames at 60 fps. The inspector range keeps transIKTime at 0.1 or more.
			transIKSpeedPerSecond = 1.0f / transIKTime;
		}

		// 预主体摆出抓取姿势
		private IEnumerator PreIKProcess(GameObject player) {
			// The teleport has to finish before the pose trigger and the IK blend begin, because
			// each step is awaited in turn.
			isCoroutineExited = false;

			yield return StartCoroutine(TeleportProcess(player));

			Animator animator = player.GetComponent<Animator>();
			// 主体摆出抓取姿势
			animator.SetTrigger("ready to pull");

			RootMotion.FinalIK.FullBodyBipedIK bodyIK = player.GetComponent<RootMotion.FinalIK.FullBodyBipedIK>();
			if (bodyIK) {
				yield return StartCoroutine(IKBlendInProcess(bodyIK));
			}
			isCoroutineExited = true;
		}

		// 主体退出抓取姿势
		private IEnumerator QuitIKProcess(GameObject player) {
			isCoroutineExited = false;
			RootMotion.FinalIK.FullBodyBipedIK bodyIK = player.GetComponent<RootMotion.FinalIK.FullBodyBipedIK>();
			if (bodyIK) {
				yield return StartCoroutine(IKBlendOutProcess(bodyIK));
			}
			// The player is checked again after the blend because it may have been destroyed while
			// the coroutine was waiting.
			if (player != null) {
				Animator animator = player.GetComponent<Animator>();
				animator.SetBool("teleportPos", false);
				animator.SetTrigger("pull to idle");
				Debug.Log("[QuitIKProcess]teleportPos: false");
			}
			isCoroutineExited = true;
		}

		private IEnumerator IKBlendInProcess(RootMotion.FinalIK.FullBodyBipedIK ik) {

			ik.solver.leftHandEffector.positionWeight = 0.0f;
			ik.solver.leftHandEffector.rotationWeight = 0.0f;
			if (leftHandIKLink != null) {
				ik.solver.leftHandEffector.target = leftHandIKLink.transform;
			}
			ik.solver.rightHandEffector.positionWeight = 0.0f;
			ik.solver.rightHandEffector.rotationWeight = 0.0f;
			if (rightHandIKLink != null) {
				ik.solver.rightHandEffector.target = rightHandIKLink.transform;
			}
			// A hand with no target keeps weight 0; the check comes after the write, so the last
			// frame sets the weight to exactly 1.
			float ikweight = 0.0f;
			while(true) {
				if (ik.solver.leftHandEffector.target != null) {
					ik.solver.leftHandEffector.positionWeight = ikweight;
					ik.solver.leftHandEffector.rotationWeight = ikweight;
				}
				if (ik.solver.rightHandEffector.target != null) {
					ik.solver.rightHandEffector.positionWeight = ikweight;
					ik.solver.rightHandEffector.rotationWeight = ikweight;
				}
				if (ikweight >= 1.0f) {
					break;
				}
				ikweight = Mathf.Min(1.0f, ikweight + transIKSpeedPerSecond * Time.deltaTime);
				yield return null;
			}
		}

		private IEnumerator IKBlendOutProcess(RootMotion.FinalIK.FullBodyBipedIK ik) {
			isCoroutineExited = false;
			float ikweight = 1.0f;
			while (true) {
				// The limit is checked before writing, so the weights are forced to 0 after the
				// loop and the targets are released.
				if (ikweight <= 0.0f) {
					ikweight = 0.0f;
					break;
				}
				if (ik.solver.leftHandEffector.target != null) {
					ik.solver.leftHandEffector.positionWeight = ikweight;
					ik.solver.leftHandEffector.rotationWeight = ikweight;
				}
				if (ik.solver.rightHandEffector.target != null) {
					ik.solver.rightHandEffector.positionWeight = ikweight;
					ik.solver.rightHandEffector.rotationWeight = ikweight;
				}
				ikweight -= transIKSpeedPerSecond * Time.deltaTime;
				yield return null;
			}

			ik.solver.leftHandEffector.positionWeight = 0.0f;
			ik.solver.leftHandEffector.rotationWeight = 0.0f;
			ik.solver.leftHandEffector.target = null;

			ik.solver.rightHandEffector.positionWeight = 0.0f;
			ik.solver.rightHandEffector.rotationWeight = 0.0f;
			ik.solver.rightHandEffector.target = null;
			isCoroutineExited = true;
		}

		public override void StartIKProcess() {
			if (gamePlayer != null) {
				StartCoroutine(PreIKProcess(gamePlayer));
			}
		}
		
		public override void StopIKProcess() {
			if (gamePlayer != null) {
				// gamePlayer is cleared at once; the coroutine keeps its own reference to finish
				// the blend-out.
				StartCoroutine(QuitIKProcess(gamePlayer));
				gamePlayer = null;
			}
			
		}
	}
}
