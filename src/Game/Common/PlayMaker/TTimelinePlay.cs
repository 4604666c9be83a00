/*
 * PlayMaker action that plays a PlayableDirector once the app is not paused, then waits for it to
 * end. A coroutine does the setup: it waits out the pause, optionally disables input, optionally
 * sends the proxy-enable event, prepares the cutscene UI, and calls Play. OnUpdate does nothing
 * until that setup sets started. It then detects the end either by time or by the Paused state,
 * and reverses each setup step before finishing. The fields playDirector, finished and started are
 * shared between the coroutine and OnUpdate.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Playables;
using Assets.Scripts.Common;
using System.Collections;
using TTimelineProxyEvent = Assets.Scripts.Common.EnableTimelineProxyEvent;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TOS")]
    public class TTimelinePlay : FsmStateAction
    {
        [RequiredField]
        [HutongGames.PlayMaker.Tooltip("指定timeline对象")]
        public FsmOwnerDefault gameObject;
        public FsmFloat blackScreenDuraction;
        public FsmBool cutscene = false;
        public FsmBool disableOperationInTimeline = false;
        public FsmBool enableTimelineProxy = false;
        public FsmBool checkFinishByTime = false;
        public FsmBool blackScreenAtBegin = false;
        public FsmFloat blackScreenAheadTime = 0.0f;

        /// <summary>
        /// Found by the coroutine on the owner object; OnUpdate reads its state, time and duration.
        /// </summary>
        PlayableDirector playDirector;
        bool finished;
        /// <summary>
        /// Guards OnUpdate so it does not read playDirector before the coroutine has finished
        /// setting it up.
        /// </summary>
        bool started;

        /// <summary>
        /// One event instance is reused for both sends; only its enabled flag changes between the
        /// true send at start and the false send at finish.
        /// </summary>
        readonly TTimelineProxyEvent enableProxy = new TTimelineProxyEvent();

        public override void Reset()
        {
            gameObject = null;
            cutscene = false;
            disableOperationInTimeline = false;
            enableTimelineProxy = false;
            checkFinishByTime = false;
            blackScreenDuraction = 0.0f;
        }

        IEnumerator StartProcess()
        {
            while (true)
            {
                // Yields one frame at a time while CheckPauseState reports a pause, so playback
                // and the input lock wait until the app resumes.
                if (!AppPauseUtil.CheckPauseState())
                    break;

                yield return null;
            }

            if (disableOperationInTimeline.Value)
            {
                TPrefabSingleton<TInputManager>.instance.enableInputController = false;
                UnityEngine.Debug.Log("[TTimelinePlay.OnEnter]enableInputController: false");
            }

            if (enableTimelineProxy.Value)
            {
                enableProxy.enabled = true;
                TMonoSingleton<TEventManager>.instance.SendEvent(enableProxy);
            }

            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go)
            {
                playDirector = go.GetComponent<PlayableDirector>();

                // For a cutscene, the bag UI is hidden and the fade and ahead-black times are set
                // on the timeline manager before OnStartPlay receives the director.
                if (cutscene.Value)
                {
                    UnityEngine.Debug.Log("[TTimelinePlay.OnEnter]name: " + playDirector.name);
                    TMonoSingleton<TUIManager>.instance.uibagManager.SetUIActive(false);
                    TMonoSingleton<TUIManager>.instance.uiTimelineManager.FadeDuraction = blackScreenDuraction.Value;
                    TMonoSingleton<TUIManager>.instance.uiTimelineManager.aheadBlackTime = blackScreenAheadTime.Value;
                    TMonoSingleton<TUIManager>.instance.uiTimelineManager.OnStartPlay(playDirector, blackScreenAtBegin.Value);
                }

                if (playDirector)
                {
                    playDirector.Play();
                    finished = false;
                }
            }

            // With no director found, the action ends here; started is still set below.
            if (playDirector == null)
            {
                Finish();
            }

            started = true;
        }

        public override void OnEnter()
        {
            // Setup runs in a coroutine so the pause wait can span several frames without blocking
            // OnEnter.
            StartCoroutine(StartProcess());
        }

        public override void OnUpdate()
        {
            if (!started)
                return;

            // With checkFinishByTime set, the end counts only for a GameTime director: a 5-second
            // timeline finishes on the first update where time is at least 5. Directors in other
            // update modes never set finished on this path.
            if(checkFinishByTime.Value)
            {
                if (playDirector.timeUpdateMode == DirectorUpdateMode.GameTime && playDirector.time >= playDirector.duration)
                {
                    finished = true;
                }
            }
            else if (playDirector.state == PlayState.Paused)
            {
                if (cutscene.Value)
                {
                    UnityEngine.Debug.Log("[TTimelinePlay.OnUpdate][State Paused]name: " + playDirector.name);
                }

                finished = true;
            }

            // Teardown mirrors the setup flags: input is re-enabled, the bag UI is restored, the
            // timeline manager is stopped, and the proxy-disable event is sent, each only if its
            // option was on.
            if (finished)
            {
                if (cutscene.Value)
                {
                    UnityEngine.Debug.Log("[TTimelinePlay.OnUpdate][Finished]name: " + playDirector.name);
                }

                if (disableOperationInTimeline.Value)
                {
                    TPrefabSingleton<TInputManager>.instance.enableInputController = true;
                    UnityEngine.Debug.Log("[TTimelinePlay.OnUpdate]name: " + playDirector.name + "; enableInputController: true");
                }

                if (cutscene.Value)
                {
                    TMonoSingleton<TUIManager>.instance.uibagManager.SetUIActive(true);
                    TMonoSingleton<TUIManager>.instance.uiTimelineManager.StopTimeline();
                }

                if (enableTimelineProxy.Value)
                {
                    enableProxy.enabled = false;
                    TMonoSingleton<TEventManager>.instance.SendEvent(enableProxy);
                }

                Finish();
            }
        }
    }
}
