/*
 * PlayMaker action that plays or stops the ParticleSystem on the owner object. Playing finishes at
 * once. Stopping with sync set keeps the state active until the system reports isStopped, and the
 * sync tooltip gives the reason: replaying before a full stop loses the effect's sound. A missing
 * object or ParticleSystem finishes immediately.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Assets.Scripts.Sound;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TUI")]
    [HutongGames.PlayMaker.Tooltip("锁定二层交互对象")]
    public class TSwitchParticleSystem : FsmStateAction
    {
        [HutongGames.PlayMaker.Tooltip("拥有ParticleSystem的对象")]
        [RequiredField]
        public FsmOwnerDefault ownerGameObject;

        [HutongGames.PlayMaker.Tooltip("true is play, false is stop")]
        [RequiredField]
        public FsmBool playOrStop;

        [HutongGames.PlayMaker.Tooltip("是否等特效完全停止后再继续，果然在特效没有完全停止再次播放特效的话，下次特效声音无法播放")]
        [RequiredField]
        public FsmBool sync;

  
        public override void Reset()
        {
            ownerGameObject = null;
            // sync is not reset here and keeps its previous value.
            playOrStop = false;
        }
    

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(ownerGameObject);
            if (go != null && go.GetComponent<ParticleSystem>() != null)
            {   
                if(playOrStop.Value)
                { 
                    go.GetComponent<ParticleSystem>().Play();
                }
                else
                {
                    go.GetComponent<ParticleSystem>().Stop();
                }

                // Finishes now in every case except a stop with sync on, which is the only case
                // left for OnUpdate.
                if(!sync.Value || playOrStop.Value)
                { 
                    Finish();
                }
            }
            else
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            // This re-checks the stop-with-sync case, because any other combination already
            // finished in OnEnter.
            if(sync.Value && !playOrStop.Value)
            { 
                GameObject go = Fsm.GetOwnerDefaultTarget(ownerGameObject);

                if( go.GetComponent<ParticleSystem>().isStopped)
                { 
                    Finish();
                }
            }
        }
    }
}
