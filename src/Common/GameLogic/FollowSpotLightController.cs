/*
 * Keeps a spot light turning toward a point fixed relative to a followed object, moving it a small
 * capped step each frame. Awake caches the Light and computes the first target direction. Each
 * Update first rotates the light toward the stored direction and then recomputes that direction
 * from the follow object's current pose, so the light chases where the target was one frame
 * earlier. With no follow object, or a light that is not a spot light, Update leaves the light
 * alone.
 */
using UnityEngine;

namespace Assets.Scripts.Common.GameLogic {
        [RequireComponent(typeof(Light))]
        public class FollowSpotLightController : MonoBehaviour {
		public GameObject followObject;
		public Vector3 targetOffset = Vector3.zero;
		public float rotAngleSpeed = 90.0f;		

		private Vector3 targetLightDir;
		private Light attachLight;
		private bool enableFollowing;

		private bool CheckValidLight() {
			if (attachLight != null && attachLight.type == LightType.Spot) {
				return true;
			}
			return false;
		}

		private void Awake() {
			attachLight = GetComponent<Light>();
			if (followObject != null && CheckValidLight()) {
				// The offset is rotated by the follow object's rotation, so it is expressed in
				// that object's local axes rather than in world axes.
				Vector3 targetPos = followObject.transform.position + followObject.transform.rotation * targetOffset;
				targetLightDir = (targetPos - attachLight.transform.position).normalized;			
			} else {
				targetLightDir = attachLight.transform.forward;
			}

		}

		/// <summary>
		/// Maps an angle/axis pair to an angle in [0, 180] by flipping the axis where needed: 270
		/// with axis a becomes 90 about -a, -90 becomes 90 about -a, and -200 becomes 160 about the
		/// same axis.
		/// </summary>
		private void AdjustAxisAngle(ref float angle, ref Vector3 axis) {
			if (angle < 0) {
				if (angle < -180.0f) {
					angle += 360.0f;
				} else {
					axis = -axis;
					angle = -angle;
				}
			} else if (angle > 180.0f) {
				axis = -axis;
				angle = 360.0f - angle;
			}
		}

		private void Update() {
			if (followObject != null && CheckValidLight()) {				
				Vector3 curLightDir = attachLight.transform.forward;
				float dot = Vector3.Dot(curLightDir, targetLightDir);
					// The per-frame step is capped at 1 degree: at 90 degrees per second and 60
					// frames per second the step is 1.5, which is clamped to 1.
					float angle = rotAngleSpeed * Time.deltaTime;
					if (angle > 1.0f) {
						angle = 1.0f;
					}
					Vector3 xdir = attachLight.transform.right;
					Quaternion q = Quaternion.FromToRotation(curLightDir, targetLightDir);
					Vector3 dir;
					float rotAngle;
					q.ToAngleAxis(out rotAngle, out dir);
					// The axis is moved into the light's local space because the rotation is
					// applied by right-multiplying the current rotation, which rotates about local
					// axes.
					dir = (Quaternion.Inverse(attachLight.transform.rotation) * dir).normalized;
					AdjustAxisAngle(ref rotAngle, ref dir);
					if (rotAngle > angle) {
						attachLight.transform.rotation *= Quaternion.AngleAxis(angle, dir);
					} else {
						attachLight.transform.rotation = Quaternion.FromToRotation(Vector3.forward, targetLightDir);
					}
				Vector3 targetPos = followObject.transform.position + followObject.transform.rotation * targetOffset;
				targetLightDir = (targetPos - attachLight.transform.position).normalized;
			}
		}
	}
}
