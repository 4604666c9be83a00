/*
 * Mirrors the public highlight flag onto the required HighlightableObject, calling ConstantOn or
 * ConstantOff only when the flag differs from the last state sent. Turning the controller off with
 * EnableHighLightObject pauses this mirroring and switches off any highlight that is showing.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
        [RequireComponent(typeof(HighlightableObject))]
        public class HighlightController : MonoBehaviour {
		public bool highlight { get; set; }
		private HighlightableObject highLightObject;
		/// <summary>
		/// Last state pushed to the HighlightableObject; comparing against it keeps Update from
		/// resending On or Off every frame.
		/// </summary>
		private bool highLightState = false;
		private bool enableHighLightObject = true;

		private void Start() {
			highLightObject = GetComponent<HighlightableObject>();
			if (highLightObject) {
				highLightObject.ConstantOff();
				highLightState = false;
			}
		}

		private void Update() {
			if (enableHighLightObject) {
				if (highlight) {
					if (!highLightState) {
						highLightObject.ConstantOn ();
						highLightState = true;
					}
				} else {
					if (highLightState) {
						highLightObject.ConstantOff ();
						highLightState = false;
					}
				}
			}
		}

		public bool CheckHighLightObjectEnable() {
			return enableHighLightObject;
		}

		/// <summary>
		/// Disabling also clears a visible highlight right away, because Update stops syncing while
		/// disabled and would otherwise leave it on.
		/// </summary>
		public void EnableHighLightObject(bool bEnable) {
			enableHighLightObject = bEnable;
			if (highLightObject && !enableHighLightObject && highLightState) {
				highLightObject.ConstantOff ();
				highLightState = false;
			}
		}
	}
}
