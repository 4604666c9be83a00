/*
 * A tab button that mirrors its pressed and highlighted states into a named PlayMaker state
 * machine on another object. When a finished-state name is set, each state change takes a lock
 * that holds until the machine reaches that state. Changes that arrive while locked are queued,
 * and Update plays them one at a time after the lock is released. The queue keeps at most one
 * selection entry and one press entry, so only the latest of each kind survives. All of this
 * happens only while enablePlaymakerState is on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class TabController : BaseController
    {
        public enum StateType
        {
            pressed,
            released,
            selected,
            unselected,
            none,
        }

        #region PlayMaker
        public GameObject playMakerObj;
        public string playMakerName;
        public string pressedStateName;
        public string releasedStateName;
        public string selectStateName;
        public string unSelectStateName;
        public string finishedStateName;

        private PlayMakerFSM playMaker;

        private bool _pressedState;
        /// <summary>
        /// The setter acts only when the button is enabled and the value actually changes. It calls
        /// OnPressed before storing the new value.
        /// </summary>
        public bool pressedState
        {
            get { return _pressedState; }
            set {
                if (enableButton && _pressedState != value) {
                    OnPressed(value);
                    _pressedState = value;
                }
            }
        }
        #endregion

        #region Playmaker State Sync
        /// <summary>
        /// waitForFinished turns on lock-and-queue mode. lockedState marks a state change still
        /// waiting for finishedStateName. stateList holds the changes deferred while locked.
        /// </summary>
        private bool waitForFinished = false;
        private bool lockedState = false;
        private    List<StateType>    stateList = new List<StateType>();

        public bool enablePlaymakerState { get; set; }

        #endregion

        #region Behaviour Functions
        protected override void Awake()
        {
            base.Awake();
            _controllerType = ControllerType.Button;
            if (playMakerObj) {
                // Takes the first PlayMaker component on playMakerObj whose FsmName matches
                // playMakerName. If none matches, playMaker stays null and all state syncing is
                // skipped.
                PlayMakerFSM[] fsms = playMakerObj.GetComponents<PlayMakerFSM>();
                for (int i = 0; i < fsms.Length; ++i) {
                    if (playMakerName == fsms[i].FsmName) {
                        playMaker = fsms[i];
                        break;
                    }
                }
            }

            // Lock-and-queue mode is on only when a machine was found and a finished-state name is
            // set. Otherwise state changes go straight to the machine without waiting.
            if (playMaker != null && !string.IsNullOrEmpty(finishedStateName)) {
                waitForFinished = true;
                lockedState = false;
                stateList.Clear();
            }
        }

        void Update()
        {
            if (!waitForFinished)
                return;

            if (!lockedState) {
                // Takes entries from the front until one actually sets a state. Entries with an
                // empty state name are dropped, and the one that succeeds takes the lock again.
                while (stateList.Count > 0) {
                    StateType curStateType = stateList[0];
                    stateList.RemoveAt(0);
                    if (SetPlaymakerStateByType(curStateType)) {
                        Debug.Log("[Update][SetPlaymakerStateByType]name: " + this.name + "; curStateType:" + curStateType);
                        lockedState = true;
                        break;
                    }
                }
            }
            else {
                // The lock is released once the machine's active state equals finishedStateName.
                // Any queued entries are then played starting on the next frame.
                if (playMaker.ActiveStateName == finishedStateName) {
                    if (lockedState)
                        Debug.Log("[Update][Set lockedState to false]" + this.name);
                    lockedState = false;
                }
            }
        }
        #endregion

        #region Playmaker Function
        private void AddPlaymakerStateType(StateType type)
        {
            if (type == StateType.none)
                return;

            // Walking backwards keeps indices valid while removing. A selected or unselected entry
            // replaces any queued selected or unselected one, and a pressed or released entry
            // replaces queued press entries. Example: with [pressed, selected] queued, adding
            // released gives [selected, released].
            for (int i = stateList.Count - 1; i >= 0; --i) {
                if (type == StateType.selected || type == StateType.unselected) {
                    if (stateList[i] == StateType.selected || stateList[i] == StateType.unselected) {
                        stateList.RemoveAt(i);
                    }
                }
                else {
                    if (stateList[i] == StateType.pressed || stateList[i] == StateType.released) {
                        stateList.RemoveAt(i);
                    }
                }
            }
            stateList.Add(type);
        }

        /// <summary>
        /// Returns false without touching the machine when the type's state name is empty or the
        /// type is none, so Update can move on to the next queued entry.
        /// </summary>
        private bool SetPlaymakerStateByType(StateType type)
        {
            switch (type) {
                case StateType.pressed:
                    if (string.IsNullOrEmpty(pressedStateName))
                        return false;
                    playMaker.SetState(pressedStateName);
                    break;
                case StateType.released:
                    if (string.IsNullOrEmpty(releasedStateName))
                        return false;
                    playMaker.SetState(releasedStateName);
                    break;
                case StateType.selected:
                    if (string.IsNullOrEmpty(selectStateName))
                        return false;
                    playMaker.SetState(selectStateName);
                    break;
                case StateType.unselected:
                    if (string.IsNullOrEmpty(unSelectStateName))
                        return false;
                    playMaker.SetState(unSelectStateName);
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override void OnHighlighted(bool highlight)
        {
            if (enablePlaymakerState && playMaker != null) {
                // While locked, the change is only queued. Otherwise the state is set at once and,
                // in lock mode, the lock is taken. An empty state name sets nothing and leaves the
                // lock untouched.
                if (waitForFinished && lockedState) {
                    AddPlaymakerStateType(highlight ? StateType.selected : StateType.unselected);
                    return;
                }
                else if (highlight) {
                    if (!string.IsNullOrEmpty(selectStateName)) {
                        if (waitForFinished)
                            lockedState = true;
                        playMaker.SetState(selectStateName);
                    }
                }
                else {
                    if (!string.IsNullOrEmpty(unSelectStateName)) {
                        if (waitForFinished)
                            lockedState = true;
                        playMaker.SetState(unSelectStateName);
                    }
                }
            }
            // The base highlight handling is skipped only when the change was queued, since that
            // path returns early.
            base.OnHighlighted(highlight);
        }

        /// <summary>
        /// Uses the same lock-or-apply logic as OnHighlighted, but for press and release. It is
        /// reached only through the pressedState setter and makes no base call.
        /// </summary>
        private void OnPressed(bool pressed)
        {
            if (enablePlaymakerState && playMaker != null) {
                if  (waitForFinished && lockedState) {
                    AddPlaymakerStateType(pressed ? StateType.pressed : StateType.released);
                    return;
                }
                else if (pressed) {
                    if (!string.IsNullOrEmpty(pressedStateName)) {
                        if (waitForFinished)
                            lockedState = true;
                        playMaker.SetState(pressedStateName);
                    }
                }
                else {
                    if (!string.IsNullOrEmpty(releasedStateName)) {
                        if (waitForFinished)
                            lockedState = true;
                        playMaker.SetState(releasedStateName);
                    }
                }
            }
        }

        #endregion
    }
}
