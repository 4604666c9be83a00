/*
 * Runs the photo-frame puzzle by polling the current PhotoFrameEffect each frame. StartGame resets
 * the shelters, pushes speedScale to every child frame and enters startPhotoFrame. Update then
 * tells an idle frame to leave, pause or fall back to the start, and when a frame ends it follows
 * GetNextPhotoFrame. Reaching the end of succeedPhotoFrame sends the PlayMaker FSM to
 * completeStateName, while landing back on startPhotoFrame sends it to failedStateName. Broadcasts
 * sent when walks start and end arrive in OnPlayermakerDispatch, which toggles the dispatch
 * targets and the button manager.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Common;
using System.Collections.Generic;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    [RequireComponent(typeof(PlayMakerFSM))]
    public class PhotoFrameEffects : MonoBehaviour
    {
        public PhotoFrameEffect startPhotoFrame;
        public PhotoFrameEffect succeedPhotoFrame;
        public List<PlayMakerDispatch> dispatchList;
        public TSecondInteractObjectManager buttonManager = null;

        /// <summary>
        /// enableInterrupt lets the game pause between stages; interruptPerStep pauses after every
        /// leave instead of only when no route is open.
        /// </summary>
        public bool enableInterrupt;
        public bool interruptPerStep;
        public GameObject audioController;

        public string completeStateName = "MissionComplete";
        public string failedStateName = "MissionFailed";
        public string resetAnimName = "girl_diaoluo";
        /// <summary>
        /// Frames whose shelter is switched off whenever the shelters are reset.
        /// </summary>
        public PhotoFrameEffect[] resetLightOnPhotoFrames = new PhotoFrameEffect[0];

        private PhotoFrameEffect currentPhotoFrame = null;
        private PlayMakerFSM playMakerFsm = null;
        private PlayMakerFSM audioCtrlFsm = null;
        /// <summary>
        /// Set while waiting between stages; only ResumePhoteFrameProcess clears it.
        /// </summary>
        private bool pauseState = false;

        public float speedScale = 1.0f;

        public string changeStagePreStateName = "StageChangedState";
        public string dropDownStateName = "DropDownState";
        public string disappearStateName = "DisappearState";

        public void ResumePhoteFrameProcess()
        {
            pauseState = false;
        }

        public void SendDropdawnEvent()
        {
            if(audioCtrlFsm != null)
            {
                audioCtrlFsm.SetState(dropDownStateName);
            }
        }

        // Use this for initialization
        void Start()
        {
            // Every child frame starts hidden until a stage is entered.
            PhotoFrameEffect[] photoScenes = GetComponentsInChildren<PhotoFrameEffect>();
            
            for(int i = 0 ; i < photoScenes.Length; ++i)
            {
                photoScenes[i].EnablePhotoFrameEffect(false);
            }

            playMakerFsm = GetComponent<PlayMakerFSM>();

            // Listens for the isActive broadcasts that PhotoFrameEffect sends when walks start and
            // end; OnDestroy removes this listener.
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_PlaymakerDispatch, OnPlayermakerDispatch);

            if(audioController != null)
            {
                audioCtrlFsm = audioController.GetComponent<PlayMakerFSM>();
            }
        }

        void OnDestroy()
        {
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_PlaymakerDispatch, OnPlayermakerDispatch);
            }
        }

        void UpdateSpeed()
        {
            PhotoFrameEffect[] photoScenes = GetComponentsInChildren<PhotoFrameEffect>();
            for (int i = 0; i < photoScenes.Length; ++i)
            {
                photoScenes[i].speedScale = speedScale;
            }
        }

        /// <summary>
        /// Switches every child frame's shelter on, then, unless clear is true, switches it off on
        /// resetLightOnPhotoFrames so those frames can be walked into.
        /// </summary>
        void ResetLightShelter(bool clear)
        {
            PhotoFrameEffect[] photoScenes = GetComponentsInChildren<PhotoFrameEffect>();

            for (int i = 0; i < photoScenes.Length; ++i)
            {
                photoScenes[i].EnableLightShelterState(true);
            }

            if (!clear)
            {
                for (int i = 0; i < resetLightOnPhotoFrames.Length; ++i)
                {
                    if (resetLightOnPhotoFrames[i] != null)
                    {
                        resetLightOnPhotoFrames[i].EnableLightShelterState(false);
                    }
                }
            }
        }

        void OnPlayermakerDispatch(TGameObjEvent eventData)
        {
            PlaymakerDispatchEvent playerEvent = (PlaymakerDispatchEvent)(eventData);

            IEnumerator<PlayMakerDispatch> iterator = dispatchList.GetEnumerator();
            while(iterator.MoveNext())
            {
                if (iterator.Current != null)
                {
                    // A walk in progress deactivates every listed dispatch, so their buttons
                    // report inactive until the walk ends.
                    iterator.Current.isActive = playerEvent.isActive;
                }
            }

            if(buttonManager)
            {
                buttonManager.isFreeze = !playerEvent.isActive;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if(currentPhotoFrame)
            {
                if(currentPhotoFrame.CheckIdleState())
                {
                    //Check shelter ...
                    if(currentPhotoFrame != startPhotoFrame && currentPhotoFrame.CheckShelterState())
                    {
                        if (audioCtrlFsm)
                        {
                            audioCtrlFsm.SetState(disappearStateName);
                        }

                        // A sheltered idle frame other than the start sends the character back
                        // with the reset animation; TransferNextPhotoFrame clears idleState, so
                        // this runs once per arrival.
                        currentPhotoFrame.TransferNextPhotoFrame(resetAnimName, startPhotoFrame);
                    }
                    else if(!enableInterrupt)
                    {
                        // Without interrupts, the frame leaves as soon as an open route exists;
                        // while none does, LeaveStage returns false and is retried every frame.
                        currentPhotoFrame.LeaveStage();
                    }
                    else if(interruptPerStep)
                    {
                        if(currentPhotoFrame == succeedPhotoFrame)
                        {
                            //step 2 success, show animation ...
                            currentPhotoFrame.LeaveStage();
                        }
                        else if(!pauseState)
                        {
                            //enableInterrupt is true ...
                            currentPhotoFrame.LeaveStage();
                            pauseState = true;
                        }
                    }
                    else
                    {
                        // Pauses only when no route is open; once paused, leaving waits for
                        // ResumePhoteFrameProcess even if a route opens later.
                        if(!currentPhotoFrame.CheckNextActivePhotoFrame())
                        {
                            pauseState = true;
                        }

                        if (!pauseState)
                        {
                            currentPhotoFrame.LeaveStage();
                        }
                    }
                }

                // endState is set when a walk or switch animation has finished and this frame has
                // been hidden.
                if(currentPhotoFrame.CheckEndState())
                {
                    if (currentPhotoFrame == succeedPhotoFrame)
                    {
                        PhotoFrameEffect curObj = currentPhotoFrame.GetNextPhotoFrame();
                        if (curObj != null)
                        {
                            curObj.EnablePhotoFrameEffect(false);
                        }

                        currentPhotoFrame.EnablePhotoFrameEffect(false);

                        // Clearing the current frame stops all polling until StartGame runs again.
                        currentPhotoFrame = null;
                        playMakerFsm.SetState(completeStateName);
                    }
                    else
                    {
                        currentPhotoFrame = currentPhotoFrame.GetNextPhotoFrame();

                        // Following the next frame back to the start counts as a failure, and the
                        // shelters are reset for another try.
                        if (currentPhotoFrame == startPhotoFrame)
                        {
                            //Failed!
                            playMakerFsm.SetState(failedStateName);

                            ResetLightShelter(false);
                        }

                        if (audioCtrlFsm != null)
                        {
                            string name = currentPhotoFrame.name;

                            // Appends the last character of the frame name, so a frame named
                            // Photo2 selects StageChangedState2; the name must not be empty.
                            string newsName = changeStagePreStateName + name.Substring(name.Length - 1);
                            audioCtrlFsm.SetState(newsName);
                        }
                    }
                }
            }
        }

        public void StartGame()
        {
            if (startPhotoFrame)
            {
                ResetLightShelter(false);
                // speedScale is copied to the frames only here, so a later change takes effect at
                // the next StartGame.
                UpdateSpeed();
                startPhotoFrame.EnterStage();

                currentPhotoFrame = startPhotoFrame;

                if (audioCtrlFsm != null)
                {
                    string name = currentPhotoFrame.name;

                    string newsName = changeStagePreStateName + name.Substring(name.Length - 1);
                    audioCtrlFsm.SetState(newsName);
                }
            }
        }
    }
}
