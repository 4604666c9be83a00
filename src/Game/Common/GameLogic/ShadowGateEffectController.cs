/*
 * Runs a gate's particle effects as a state machine over EffectState. Changing curEffectState
 * queues the index of a transition effect in transEffects. When the current effect is not fading,
 * Update takes the next queued index and cross-fades to it. When a non-looping effect stops or
 * runs past maxTransEffectTime, the resting effect of the current state is queued. While
 * shadowState differs from forShadowSide, only Touch is accepted and other requests fall back to
 * Standby.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Game.Common.Effect;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class ShadowGateEffectController:MonoBehaviour
    {
        /// <summary>
        /// Indices 0, 1 and 2 are the resting effects for Touch, Standby and Activate; 3 to 7 and
        /// the Transfer exits play between states.
        /// </summary>
        public ParticleController[] transEffects = new ParticleController[8];
        /// <summary>
        /// Seconds a non-looping effect may play before the resting effect is queued anyway.
        /// </summary>
        public float maxTransEffectTime = 2.0f;
        public bool forShadowSide = false;

        private EffectState curState;
        private int curEffectIndex = 0;
        private bool _shadowState = false;

        /// <summary>
        /// Pending effect indices, taken one at a time in Update only while the current effect is
        /// not fading.
        /// </summary>
        private System.Collections.Generic.Queue<int> effectTransQueue = new System.Collections.Generic.Queue<int>();

        public bool shadowState
        {
            get
            {
                return _shadowState;
            }

            set
            {
                if(_shadowState != value)
                {
                    _shadowState = value;
                    // Switching to the side that does not match forShadowSide requests Standby
                    // through the curEffectState setter.
                    if(_shadowState != forShadowSide)
                    {
                        curEffectState = EffectState.Standby;
                    }
                }
            }
        }

        public EffectState curEffectState
        {
            get
            {
                return curState;
            }

            set
            {
                if(curState != value)
                {
                    // On the matching side curState is updated even when ChangeState finds no
                    // transition and only logs a warning.
                    if(shadowState == forShadowSide)
                    {
                        ChangeState(curState, value);
                        curState = value;
                    }
                    else if(value == EffectState.Touch)
                    {
                        ChangeState(curState, value);
                        curState = value;
                    }
                    else
                    {
                        if(curState != EffectState.Standby)
                        {
                            ChangeState(curState, EffectState.Standby);
                            curState = EffectState.Standby;
                        }
                    }
                }
            }
        }

        void ChangeState(EffectState orgState, EffectState newState)
        {
            int nextIndex = -1;
            // Touch is checked first, so leaving Touch for anything but Standby queues nothing.
            if(orgState == EffectState.Touch)
            {
                if(newState == EffectState.Standby)
                {
                    nextIndex = 4;
                }
            }
            else if(newState == EffectState.Touch)
            {
                nextIndex = 5;
            }
            else if(orgState == EffectState.Standby)
            {
                if(newState == EffectState.Activate)
                {
                    nextIndex = 6;
                }
            }
            else if(orgState == EffectState.Activate)
            {
                // Example: Activate to Transfer queues 3, and Activate to Standby queues 7.
                if(newState == EffectState.Transfer)
                {
                    nextIndex = 3;
                }
                else if(newState == EffectState.Standby)
                {
                    nextIndex = 7;
                }
            }
            else if(orgState == EffectState.Transfer)
            {
                if(newState == EffectState.Activate)
                {
                    nextIndex = 2;
                }
                else if(newState == EffectState.Standby)
                {
                    nextIndex = 1;
                }
            }

            if(nextIndex != -1)
            {
                effectTransQueue.Enqueue(nextIndex);
            }
            else
            {
                Debug.LogWarning("[ChangeState Failed]orgState: " + orgState + "; newState: " + newState);
            }
        }

        void TransferEffect(int orgIndex, int newIndex)
        {
            transEffects[orgIndex].FadeOut(0.0f);
            // The new effect gets the old effect's fadeOutTime minus its blendTime, floored at
            // zero: with 1.0 and 0.3, FadeIn receives 0.7.
            float blendTime = transEffects[orgIndex].fadeOutTime - transEffects[orgIndex].blendTime;
            if(blendTime < 0.0f)
            {
                blendTime = 0.0f;
            }
            transEffects[newIndex].FadeIn(blendTime);
            // Restarting the counter makes maxTransEffectTime count from the newly started effect.
            timeCounter = 0.0f;
        }

        private float timeCounter = 0.0f; 

        void Start()
        {
            // The starting effect is the element whose index equals curState's integer value.
            curEffectIndex = (int)curState;
            transEffects[curEffectIndex].activeParticle = true;
            transEffects[curEffectIndex].Play();
        }

        void OnTransferEffectCompleted()
        {
            int nextIndex = -1;
            // Transfer has no resting effect here, so nothing is queued while in that state.
            if(curEffectState == EffectState.Activate)
            {
                nextIndex = 2;
            }
            else if(curEffectState == EffectState.Standby)
            {
                nextIndex = 1;
            }
            else if(curEffectState == EffectState.Touch)
            {
                nextIndex = 0;
            }
            if(nextIndex != -1)
            {
                effectTransQueue.Enqueue(nextIndex);
            }
        }

        void Update()
        {
            // A queued change waits until the current effect stops fading, and at most one is
            // taken per frame.
            if(!transEffects[curEffectIndex].isFading)
            {
                if(effectTransQueue.Count > 0)
                {
                    int nextIndex = effectTransQueue.Dequeue();
                    // A dequeued index equal to the current one is dropped without a fade.
                    if(nextIndex != curEffectIndex)
                    {
                        TransferEffect(curEffectIndex, nextIndex);
                        curEffectIndex = nextIndex;
                    }
                }

                // Looping effects never count as finished; a non-looping one finishes when stopped
                // or on timeout, which queues the resting effect.
                if(!transEffects[curEffectIndex].isLooping)
                {
                    if(!transEffects[curEffectIndex].isStopped)
                    {
                        timeCounter += Time.deltaTime;
                        if(timeCounter >= maxTransEffectTime)
                        {
                            OnTransferEffectCompleted();
                        }
                    }
                    else
                    {
                        OnTransferEffectCompleted();
                    }
                }
            }
        }
    }
}
