/*
 * Base for puzzle control groups: holds the controller array and tracks the highlighted index and
 * the input device. Start fixes the joystick switch axis and subscribes to input-device changes,
 * and OnDestroy unsubscribes. Each change reruns UpdateInputCtrlSetting.
 * OnHighlightControllerChanged moves the highlight between entries, and enableControllers pushes
 * the enable state to every non-null entry.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// 谜题控制器（按钮、拖拽物件、滑槽等）管理基类：控制器列表、当前选中项、输入设备类型
    /// </summary>
    public class ControllerManager : MonoBehaviour
    {
        public enum SetDirection
        {
            Default,
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// 管理的控制器
        /// </summary>
        public BaseController[] controllerList = new BaseController[0];

        /// <summary>
        /// 手柄切换方向设置，Default由子类决定
        /// </summary>
        public SetDirection controllerChangeDirSet = SetDirection.Default;

        /// <summary>
        /// 鼠标射线检测的层
        /// </summary>
        public int raycastLayerMask = -1;

        private bool m_EnableControllers = true;

        /// <summary>
        /// -1 means nothing is highlighted; it can also hold an out-of-range index passed to
        /// OnHighlightControllerChanged.
        /// </summary>
        public int curSelController { get; set; } = -1;

        public JoystickItemChangeDir itemChangeDir { get; set; }

        /// <summary>
        /// Stays at its default until the first input-changed event, because Start does not call
        /// UpdateInputCtrlSetting.
        /// </summary>
        public TInputManager.InputType inputType { get; private set; }

        public bool enableControllers
        {
            get { return m_EnableControllers; }
            // Routed through the virtual EnableControllers so subclasses can add to the per-entry
            // update.
            set { EnableControllers(value); }
        }

        protected virtual void EnableControllers(bool enable)
        {
            m_EnableControllers = enable;
            for (int i = 0; i < controllerList.Length; ++i)
            {
                if (controllerList[i])
                {
                    controllerList[i].enableButton = enable;
                }
            }
        }

        protected virtual void Start()
        {
            // With Default, itemChangeDir keeps its current value; on a fresh component that is
            // Horizontal, the enum's zero value.
            if (controllerChangeDirSet == SetDirection.Horizontal)
            {
                itemChangeDir = JoystickItemChangeDir.Horizontal;
            }
            else if (controllerChangeDirSet == SetDirection.Vertical)
            {
                itemChangeDir = JoystickItemChangeDir.Vertical;
            }

            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_InputControllerChanged, OnInputControllerChanged);
            }
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
            // GetInstance can build the manager, but returns null once quitting with none cached,
            // so unregistering is then skipped instead of spawning one.
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_InputControllerChanged, OnInputControllerChanged);
            }
        }

        private void OnInputControllerChanged(TGameObjEvent eventData)
        {
            UpdateInputCtrlSetting();
        }

        /// <summary>
        /// 根据当前输入设备刷新inputType
        /// </summary>
        protected virtual void UpdateInputCtrlSetting()
        {
            // TPrefabSingleton may build TInputManager from its prefab on first access.
            TInputManager inputManager = TPrefabSingleton<TInputManager>.GetInstance();
            inputType = TInputManager.InputType.None;
            if (inputManager == null)
            {
                return;
            }
            // Priority order: the first type the manager reports wins, e.g. joystick over mouse
            // when both report true; None results when none do or the manager is missing.
            foreach (TInputManager.InputType type in new[] { TInputManager.InputType.Joystick, TInputManager.InputType.Keyboard, TInputManager.InputType.Mouse, TInputManager.InputType.Touch })
            {
                if (inputManager.CheckInputControllerType(type))
                {
                    inputType = type;
                    return;
                }
            }
        }

        private bool CheckControllerIndex(int index)
        {
            // Bounds check plus Unity's bool test, which rejects empty or destroyed entries.
            return index >= 0 && index < controllerList.Length && controllerList[index];
        }

        /// <summary>
        /// 高亮项切换：取消原选中控制器的高亮，高亮新的控制器（-1表示无选中）
        /// </summary>
        public void OnHighlightControllerChanged(int index)
        {
            // Example: with current 2 and index 5, entry 2 unhighlights, entry 5 highlights and
            // current becomes 5. Index -1 or an out-of-range index only clears, yet it is stored
            // either way. The same index returns at once with no re-highlight.
            if (index == curSelController)
            {
                return;
            }
            if (CheckControllerIndex(curSelController))
            {
                controllerList[curSelController].OnHighlighted(false);
            }
            curSelController = index;
            if (CheckControllerIndex(index))
            {
                controllerList[index].OnHighlighted(true);
            }
        }

        public int FindControllerIndex(GameObject obj)
        {
            for (int i = 0; i < controllerList.Length; ++i)
            {
                // Matches the controller's own GameObject, and the first hit wins; child objects
                // do not match.
                if (controllerList[i] && controllerList[i].gameObject == obj)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 当前选中的控制器不可再选中时，取消其高亮
        /// </summary>
        public virtual void InvalidCurrentSelect()
        {
            // The index is kept, so a later OnHighlightControllerChanged with the same index
            // returns early and does not highlight it again.
            if (CheckControllerIndex(curSelController) && !controllerList[curSelController].enableSelected)
            {
                controllerList[curSelController].OnHighlighted(false);
            }
        }
    }
}
