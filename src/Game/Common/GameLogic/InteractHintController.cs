/*
 * Shows and hides a pooled interaction hint through the UI manager's hint manager. Showing
 * requests an object anchored at hintTrans and shows it with the hint type and the joystick flag
 * passed as 1 or 0. Hiding frees that object and clears the reference. isFreeze forwards the
 * current hint object to the manager, and ShowEffect plays the hint's effect animation once.
 */
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic {
    public class InteractHintController : BaseHintController {
        public Transform hintTrans;
        public InteractHintType hintType;
        public bool isJoystickX;

        public GameObject hintGameObj;
        private bool m_IsFreeze;
        public bool isFreeze {
            get {
                return m_IsFreeze;
            }

            set {
                TInteractHintsManager hintManater = TMonoSingleton<TUIManager>.instance.interactHintsManager;
                hintManater.FreezeObject(hintGameObj, hintType, value);
                m_IsFreeze = value;
            }
        }

        /// <summary>
        /// Returns false when there is no UI manager; otherwise it returns the visibility that was
        /// requested.
        /// </summary>
        protected override bool ShowHint(bool visible) {
            if (TMonoSingleton<TUIManager>.instance == null) {
                return false;
            }

            TInteractHintsManager hintManater = TMonoSingleton<TUIManager>.instance.interactHintsManager;
            if (visible) {
                if (hintTrans == null) {
                    // The fallback is stored, so later calls reuse this transform as the anchor.
                    hintTrans = transform;
                }
                hintGameObj = hintManater.RequestObject(hintTrans);
                int joystickXInt = isJoystickX ? 1 : 0;
                hintManater.ShowObject(hintGameObj, hintType, joystickXInt);
            }
            else {
                hintManater.FreeObject(hintGameObj);
                // The reference is cleared so that isFreeze and ShowEffect do not act on an object
                // that has been returned to the pool.
                hintGameObj = null;
            }
            return visible;
        }

        // 提示按钮滞空时，播放提示按钮出现效果.如果注释了Animator中是enter to highlight，那么这个还可以保证兼容性.
        public void ShowEffect() {
            // Logs an error instead of throwing when there is no hint object or it has no
            // TInteractHintData.
            if (hintGameObj != null) {
                TInteractHintData hintData = hintGameObj.GetComponent<TInteractHintData>();
                if (hintData != null) {
                    hintData.PlayEffectAnimatorOnce();
                }
                else {
                    Debug.LogError("interactHintData is null");
                }
            }
            else {
                Debug.LogError("hintGameObj is null");
            }
        }
    }
}
