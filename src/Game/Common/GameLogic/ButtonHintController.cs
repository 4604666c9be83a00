/*
 * Shows a button hint through the UI manager's TButtonHintsManager. When the hint becomes visible,
 * ShowHint requests a hint object at hintTrans (or this transform) and shows it with hintType and
 * the joystick axis chosen by isJoystickX. It then reapplies the stored selected and input states
 * to that object. When the hint is hidden, the object is freed. Freeze, selection and input
 * settings go to the TButtonHintData on the current hint object, if there is one.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
    public class ButtonHintController : BaseHintController {
        public Transform hintTrans;
        public ButtonHintType hintType;
        public bool isJoystickX;
        private GameObject hintGameObj;
        private bool _isFreeze = false;

        /// <summary>
        /// Stored even when no hint object exists. A later ShowHint sets the object's freeze from
        /// enableInputProcess rather than from this value.
        /// </summary>
        public bool isFreeze
        {
            get { return _isFreeze; }
            set
            {
                if (hintGameObj != null)
                {
                    TButtonHintData btnData = hintGameObj.GetComponent<TButtonHintData>();
                    if (btnData != null)
                    {
                        btnData.isFreeze = value;
                    }
                }
                _isFreeze = value;
            }
        }

        protected override void EnableInputProcess(bool enable)
        {
            if (hintGameObj != null)
            {
                TButtonHintData btnData = hintGameObj.GetComponent<TButtonHintData>();
                if (btnData)
                {
                    // Freezing is tied to input, so disabling input also freezes the hint.
                    btnData.isFreeze = !enable;
                    btnData.enableInputProcess = enable;
                }
            }
            base.EnableInputProcess(enable);
        }

        protected override void SetSelectState(bool selected)
        {
            // The selected look is applied only in joystick mode.
            if(hintGameObj!=null && TInputManager.instance.inputType == TInputManager.InputType.Joystick)
            {
                TButtonHintData btnData = hintGameObj.GetComponent<TButtonHintData>();
                if(btnData)
                {
                    btnData.selectedState = selected;
                }   
            }
        }
        protected override bool ShowHint(bool visible)
        {
            // Without the UI manager nothing is shown, and false is returned, so the base class
            // records the hint as hidden.
            if (TMonoSingleton<TUIManager>.instance == null)
                return false;

            TButtonHintsManager hintManager = TMonoSingleton<TUIManager>.instance.buttonHintsManager;
            //通知hintManager，在对应的位置进行显示
            if (visible)
            {
                if (hintTrans == null)
                {
                    hintTrans = transform;
                }
                // A fresh object is requested each time the hint becomes visible, so the selected
                // and input states must be pushed to it again below.
                hintGameObj = hintManager.RequestObject(hintTrans);
                hintManager.ShowObject(hintGameObj, this, hintType, (isJoystickX) ? JoystickKeyType.JoystickXAxis : JoystickKeyType.JoystickYAxis);
                SetSelectState(selectedState);
                EnableInputProcess(enableInputProcess);
            }
            else
            {
                // hintGameObj is cleared, so the setters above have no effect until the hint is
                // shown again.
                hintManager.FreeObject(hintGameObj);
                hintGameObj = null;
            }

            return visible;
        }
    }
}
