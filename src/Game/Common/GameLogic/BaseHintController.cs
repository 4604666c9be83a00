/*
 * Base class for hint visuals tied to a controller; it keeps the requested hint visibility
 * separate from what is actually displayed. showHint records the request, enableHintController
 * gates whether the request may be shown, and _ShowHint calls the overridable ShowHint only when
 * the displayed state would change, storing whatever ShowHint returns. Subclasses override
 * ShowHint, SetSelectState and EnableInputProcess to do the real work. OnEnable and OnDisable
 * bring the display back in line with the component's active state.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
    /// <summary>
    /// UI提示基类，可以扩展多种提示
    /// 控制Btn显示
    /// </summary>
    public class BaseHintController : MonoBehaviour {
        /// <summary>
        /// 是否显示提示
        /// </summary>
        private bool _showHint = false;
        /// <summary>
        /// 当前显示状态（用于状态管理）
        /// </summary>
        private bool showHintState = false;
        /// <summary>
        /// 选中状态
        /// </summary>
        private bool _selectedState = false;

        /// <summary>
        /// Gate on display: while it is false, a showHint request is kept but not shown.
        /// </summary>
        private bool _enableHintController = true;
        private bool _enableInputProcess = true;

        private void OnEnable()
        {
            // Restores the display from the stored request when allowed, and hides it otherwise.
            // Because forceUpdate is false, nothing is called if showHintState already matches.
            if (enableHintController)
            {
                _ShowHint(showHint, false);
            }
            else
            {
                _ShowHint(false, false);
            }
        }
        private void OnDisable()
        {
            // Hides the hint so it does not linger while the component is off.
            _ShowHint(false, false);
        }


        /// <summary>
        /// 是否允许UIHint响应控制器输入
        /// </summary>
        public bool enableInputProcess
        {
            set
            {
                // Acts only on a change, and the subclass is notified before the field is updated.
                if (_enableInputProcess != value)
                {
                    EnableInputProcess(value);
                    _enableInputProcess = value;
                }
            }
            get { return _enableInputProcess; }
        }


        /// <summary>
        /// 设置提示的显示和隐藏
        /// </summary>
        public bool showHint
        {
            set
            {
                // Repeated values are ignored. While the gate is closed, the request is still
                // stored and is shown later when enableHintController becomes true.
                if ((value != _showHint))
                {
                    if (_enableHintController)
                    {
                        _ShowHint(value);
                    }
                    _showHint = value;
                }
            }
            get { return _showHint; }
        }

        /// <summary>
        /// 设置选中状态
        /// </summary>
        public bool selectedState
        {
            get { return _selectedState; }
            set
            {
                // Always forwards to SetSelectState, even when the value has not changed.
                _selectedState = value;
                SetSelectState(value);
            }
        }

        /// <summary>
        /// 设置是否允许显示
        /// </summary>
        public bool enableHintController
        {
            set
            {
                if (value != _enableHintController)
                {
                    // Closing the gate hides the hint; opening it re-applies the stored request.
                    // Example: showHint set to true while gated off, then enableHintController set
                    // to true, leads to _ShowHint(true), which displays the hint.
                    if (value == false)
                    {
                        _ShowHint(false, false);
                    }
                    else
                    {
                        _ShowHint(_showHint);
                    }
                    _enableHintController = value;
                }
            }
            get { return _enableHintController; }
        }

        /// <summary>
        /// 显示/隐藏提示
        /// </summary>
        /// <param name="visible">设置值</param>
        /// <returns></returns>
        protected virtual bool ShowHint(bool visible)
        {
            // The return value becomes the recorded display state, so an override that cannot show
            // the hint can return false.
            return visible;
        }

        protected virtual void EnableInputProcess(bool enable)
        {
        }
        protected virtual void SetSelectState(bool selected)
        {
        }
        protected void _ShowHint(bool visible, bool forceUpdate = false)
        {
            // Skips the call when the display already matches the request, unless forceUpdate is
            // set.
            if (showHintState != visible || forceUpdate)
            {
                showHintState = ShowHint(visible);
            }
        }
    }
}
