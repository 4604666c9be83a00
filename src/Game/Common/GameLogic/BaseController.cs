/*
 * Keeps a selectable scene object's highlight, hint and collider in step with a set of enable
 * flags. Awake caches the HighlightController, BaseHintController and Collider found on the same
 * GameObject, and Start pushes the combined state through SetEnableState. The object counts as
 * active only when both enableButton and enableSelected are true. While it is inactive, the
 * highlight and hint stay off unless alwaysShowHint is set, in which case they follow
 * enableHighlight and enableHint. A ControllerManager calls OnHighlighted as the selection moves,
 * and clearing enableSelected asks that manager to drop the current selection.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
    /// <summary>
    /// 最基本的HighlightController
    /// </summary>
    public class BaseController : MonoBehaviour {
        /// <summary>
        /// highLight 组件
        /// </summary>
        private HighlightController highLightController;
        /// <summary>
        /// hintController 组件
        /// </summary>
        private BaseHintController hintController;
        /// <summary>
        /// collider 碰撞检测 组件
        /// </summary>
        private Collider buttonCollider;
        /// <summary>
        /// Cached flags that record each request even when the matching component is absent, so
        /// later changes can be worked out again from them.
        /// </summary>
        private bool _showHint  = true;
        private bool _showHighLight = true;
        private bool _enableSelected = true;
        private bool _enableHint  = true;
        private bool _enableHighlight = true;
        private bool _alwaysShowHint = false;
        /// <summary>
        /// Starts false, so the object is inactive until something turns the button on.
        /// </summary>
        private bool _enableButton = false;
        private bool _enableInputProcess = true;
        
        /// <summary>
        /// controller的类型，用于区分
        /// </summary>
        protected ControllerType _controllerType = ControllerType.Base;

        /// <summary>
        /// Set by the owning manager and may stay null. enableSelected calls back into it when
        /// selection is switched off.
        /// </summary>
        public ControllerManager controllerManager { get; set; }
        /// <summary>
        /// Only readable inside this class. Awake sets it to true, and OnHighlighted reads it to
        /// decide whether the hint follows the highlight.
        /// </summary>
        public bool showHintWhenHighLight { private get; set; }

        /// <summary>
        /// 获得相关联的提示组件
        /// </summary>
        public BaseHintController bindHintController
        {
            get { return hintController; }
        }

        /// <summary>
        /// 控制器类型
        /// </summary>
        public ControllerType controllerType
        {
            get { return _controllerType; }
        }
        /// <summary>
        /// 总是显示提示信息，唯一无需高亮的状态。
        /// </summary>
        public bool alwaysShowHint
        {
            get { return _alwaysShowHint; }
            set
            {
                // Acts only on a change. When the new value or enableButton is true, highlight and
                // hint are enabled as far as enableHighlight and enableHint allow; otherwise both
                // are switched off. The field is stored afterwards, so these expressions use the
                // incoming value.
                if (_alwaysShowHint != value)
                {
                    if (highLightController)
                    {
                        highLightController.EnableHighLightObject((value || enableButton) ? enableHighlight : false);
                    }
                    if (hintController)
                    {
                        hintController.enableHintController = (value || enableButton) ? enableHint : false;
                    }
                    _alwaysShowHint = value;
                }
            }
        }

        /// <summary>
        /// 显示/隐藏提示信息
        /// </summary>
        public bool showHint
        {
            set
            {
                if (hintController)
                {
                    hintController.showHint = value;
                }
                _showHint = value;
            }
            get
            {
                // Prefers the hint component's own state; the cached field is used only when no
                // hint component exists.
                if (hintController)
                {
                    return hintController.showHint;
                }
                return _showHint;
            }
        }

        /// <summary>
        /// 显示/隐藏高亮
        /// </summary>
        public bool showHighLight
        {
            // One value drives both the highlight component and the hint's selected state.
            set
            {
                if (highLightController)
                {
                    highLightController.highlight = value;
                }
                if (hintController)
                {
                    hintController.selectedState = value;
                }
                _showHighLight = value;
            }
            get { return _showHighLight; }
        }

        /// <summary>
        /// Applies the combined active state. The collider follows enable alone, so raycasts and
        /// clicks stop hitting the object while it is inactive, but highlight and hint remain
        /// available if alwaysShowHint is set. Example: enable false, alwaysShowHint true and
        /// enableHint true leave the hint controller enabled and the collider off.
        /// </summary>
        private void SetEnableState(bool enable)
        {
            if (highLightController)
            {
                highLightController.EnableHighLightObject((enable || alwaysShowHint) ? enableHighlight : false);
            }
            if (hintController)
            {
                hintController.enableHintController = ( enable || alwaysShowHint) ? enableHint : false;
            }
            if (buttonCollider)
            {
                buttonCollider.enabled = enable;
            }
        }

        /// <summary>
        /// 是否允许选中状态（根据按钮是否与流程相关来设置，不相关则设置为false）
        /// </summary>
        public bool enableSelected
        {
            set
            {
                if (_enableSelected != value)
                {
                    // Runs before the field changes and combines the new value with _enableButton.
                    SetEnableState(_enableButton && value);
                    _enableSelected = value;
                    // Losing selection tells the manager, so it can move the current selection
                    // elsewhere.
                    if (!_enableSelected && controllerManager != null)
                    {
                        controllerManager.InvalidCurrentSelect();
                    }
                }
            }

            get { return _enableSelected; }
        }

        /// <summary>
        /// 是否可点击 
        /// </summary>
        public bool enableButton
        {
            set
            {
                if (_enableButton != value)
                {
                    // Mirrors enableSelected: the new value is combined with _enableSelected
                    // before it is stored.
                    SetEnableState(_enableSelected && value);
                    _enableButton = value;
                }
            }
            get { return _enableButton; }
        }

        /// <summary>
        /// 设置是否允许提示
        /// </summary>
        public bool enableHint
        {
            set
            {
                if (hintController)
                {
                    // The request is always stored, but the hint controller is enabled only while
                    // enableButton or alwaysShowHint holds.
                    hintController.enableHintController =( enableButton  || alwaysShowHint) ? value : false;
                }
                _enableHint = value;
            }

            get { return _enableHint; }
        }


        /// <summary>
        /// 设置是否允许高亮
        /// </summary>
        public bool enableHighlight
        {
            set
            {
                if (highLightController)
                {
                    // Same gating as enableHint: the highlight object is enabled only while
                    // enableButton or alwaysShowHint holds.
                    highLightController.EnableHighLightObject((enableButton || alwaysShowHint)? value : false);
                }
                _enableHighlight = value;
            }

            get { return _enableHighlight; }
        }

        public bool enableInputProcess
        {
            set
            {
                // Forwards to the hint component only on a change.
                if (_enableInputProcess != value)
                {
                    if (hintController != null)
                    {
                        hintController.enableInputProcess = value;
                    }
                    _enableInputProcess = value;
                }
            }

            get { return _enableInputProcess; }
        }

        protected virtual void Awake()
        {
            // Each of these components may be missing from the GameObject, and every use checks
            // for that.
            highLightController = GetComponent<HighlightController>();
            hintController      = GetComponent<BaseHintController>();
            buttonCollider      = GetComponent<Collider>();
            showHintWhenHighLight = true;
        }

        protected virtual void Start()
        {
            // Runs after every Awake. With the defaults (_enableButton false, alwaysShowHint
            // false) this turns the highlight, hint and collider off.
            SetEnableState(_enableButton && _enableSelected);
        }

        /// <summary>
        /// 响应控制器被选中事件
        /// </summary>
        /// <param name="highlight"></param>
        public virtual void OnHighlighted(bool highlight)
        {
            // When true, the hint tracks the highlight. Otherwise the hint is forced on at every
            // call, so it stays visible even when the highlight is removed.
            if (showHintWhenHighLight)
            {
                showHint = highlight;
            }
            else
            {
                showHint = true;
            }
            showHighLight = highlight;
        }
    }
}
