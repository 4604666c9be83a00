/*
 * Keeps one tab of a controller list pressed as the current tab. The current tab can change
 * through joystick navigation, the interact button, clicks on a tab's bound hint button, or
 * curSelTabIndex. Keyboard and joystick modes configure things differently: keyboard input turns
 * the hint controller off and ties enableControllers to the tab-page flag, while joystick input
 * turns enableControllers off and hands the tab-page flag to the hint controller. PlayMaker
 * syncing on every tab is switched off around start-up and index changes made from code, so those
 * press changes play no state-machine states.
 */
using UnityEngine;

using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class TabControllerManager : BaseControllerManager
    {
        protected BaseHintController hintController;
        /// <summary>
        /// -1 means no tab is current yet, so the first ChangeCurrentTab has no previous tab to
        /// release.
        /// </summary>
        protected int curTabIndex = -1;

        private bool _showHint = true;
        public bool showHint
        {
            get { return _showHint; }
            set
            {
                // Forwarded to the hint controller when one exists. Start and joystick setup push
                // the stored value again, so setting it before Start is not lost.
                if (_showHint != value) {
                    if (hintController != null)
                        hintController.showHint = value;
                    _showHint = value;
                }
            }
        }

        private bool _enableInputProcess = true;
        public bool enableInputProcess
        {
            get { return _enableInputProcess; }
            set
            {
                // Pushes the new value to every controller in controllerList before storing it.
                if (_enableInputProcess != value) {
                    for (int i = 0; i < controllerList.Length; ++i)
                        controllerList[i].enableInputProcess = value;
                    _enableInputProcess = value;
                }
            }
        }

        public int curSelTabIndex
        {
            get { return curTabIndex; }
            // Switching from code turns PlayMaker syncing off on all tabs and forces
            // enableControllers on for the change. Both are restored afterwards.
            set {
                if (curTabIndex != value) {
                    EnablePlaymakerState(false);
                    bool backupEnableControllers = enableControllers;
                    enableControllers = true;
                    ChangeCurrentTab(value);
                    enableControllers = backupEnableControllers;
                    EnablePlaymakerState(true);
                }
            }
        }

        public bool enableTabManager { get; set; }

        private bool _enableTabPageController;
        public bool enableTabPageController
        {
            get { return _enableTabPageController; }
            set
            {
                if (_enableTabPageController != value) {
                    // Enabling turns the controllers on only under keyboard input, while disabling
                    // turns them off under any input. Under joystick input, the hint controller's
                    // enable flag follows the new value.
                    if (value) {
                        if (inputType == TInputManager.InputType.Keyboard)
                            enableControllers = true;
                    }
                    else
                        enableControllers = false;

                    if (inputType == TInputManager.InputType.Joystick && hintController != null)
                        hintController.enableHintController = value;
                    _enableTabPageController = value;
                }
            }
        }

        #region Behaviour Functions
        protected virtual void Awake()
        {
            enableTabManager = true;
            hintController = GetComponent<BaseHintController>();
        }

        protected override void Start()
        {
            // Syncing stays off through base start-up and the initial tab selection, so the first
            // tab is pressed without playing its PlayMaker state. It is turned back on at the end.
            EnablePlaymakerState(false);
            base.Start();
            if (hintController) {
                hintController.showHint = _showHint;
                hintController.enableHintController = enableTabPageController;
                hintController.selectedState = true;
            }

            // The initial tab, taken from curSelController, is applied with enableControllers
            // temporarily on, and the previous setting is then restored.
            if (!enableControllers) {
                enableControllers = true;
                ChangeCurrentTab(curSelController);
                enableControllers = false;
            }
            else
                ChangeCurrentTab(curSelController);
            enableInputProcess = true;

            if (TMonoSingleton<TEventManager>.GetInstance()) {
                TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
                TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_ButtonHintClicked, OnButtonHintClicked);
            }
            EnablePlaymakerState(true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (TMonoSingleton<TEventManager>.GetInstance()) {
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_ButtonHintClicked, OnButtonHintClicked);
            }
        }

        protected override void Update()
        {
            // Joystick navigation runs only while controllers and input processing are both
            // enabled and the input manager reports a joystick.
            if (!enableControllers || !enableInputProcess)
                return;

            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
                JoystickTabController();
        }

        /// <summary>
        /// Subclasses override this to add joystick handling beyond moving the selection.
        /// </summary>
        protected virtual void JoystickTabController()
        {
            JoystickChangeSelectProcess();
        }

        protected void ChangeCurrentTab(int tabIndex)
        {
            // Releases the previous tab, if its index is in range, then calls OnTabChanged with
            // the old and new indices, then presses the new tab. tabIndex itself is not
            // range-checked, so it must index controllerList. Example: moving from tab 0 to 2
            // unpresses tab 0, calls OnTabChanged(0, 2), then presses tab 2.
            if (tabIndex != curTabIndex) {
                if (curTabIndex >= 0 && curTabIndex < controllerList.Length)
                    ((TabController)controllerList[curTabIndex]).pressedState = false;

                OnTabChanged(curTabIndex, tabIndex);
                ((TabController)controllerList[tabIndex]).pressedState = true;
                curTabIndex = tabIndex;
            }
        }

        /// <summary>
        /// Empty hook that subclasses use to react to a tab switch.
        /// </summary>
        protected virtual void OnTabChanged(int orgTab, int newTab)
        {
        }
         #endregion

        #region Hint Button Clicked Process
        private void OnButtonHintClicked(TGameObjEvent eventData)
        {
            if (!enableControllers || !enableInputProcess)
                return;

            ButtonHintClickedEvent hintEvent = (ButtonHintClickedEvent)eventData;
            ButtonHintController hintController = hintEvent.buttonHintController as ButtonHintController;
            // The first controller bound to the clicked hint becomes the current tab. A hint bound
            // to no tab changes nothing.
            for (int i = 0; i < controllerList.Length; ++i) {
                if (controllerList[i].bindHintController == hintController) {
                    ChangeCurrentTab(i);
                    break;
                }
            }
        }
        #endregion

        #region Input Setting Process
        protected override void UpdateInputCtrlSetting()
        {
            base.UpdateInputCtrlSetting();
            // Keyboard mode hides the hint controller and lets the tab-page flag decide
            // enableControllers. Joystick mode re-applies the hint settings and turns
            // enableControllers off.
            if (inputType == TInputManager.InputType.Keyboard) {
                if (hintController != null)
                    hintController.enableHintController = false;
                enableControllers = enableTabPageController;
            }
            else if (inputType == TInputManager.InputType.Joystick) {
                if (hintController != null) {
                    hintController.enableHintController = enableTabPageController;
                    hintController.showHint = _showHint;
                    hintController.selectedState = true;
                }
                enableControllers = false;
            }
        }

        void OnInteractButtonDown(TGameObjEvent eventData)
        {
            if (!enableControllers || !enableInputProcess)
                return;
            // The interact button confirms the highlighted controller as the current tab.
            ChangeCurrentTab(curSelController);
        }
        #endregion

        #region Playmaker Syn
        private void EnablePlaymakerState(bool enabled)
        {
            for (int i = 0; i < controllerList.Length; ++i) {
                // Null entries are skipped; all other entries are treated as TabController.
                if (controllerList[i] != null)
                    (controllerList[i] as TabController).enablePlaymakerState = enabled;
            }
        }
        #endregion
    }
}
