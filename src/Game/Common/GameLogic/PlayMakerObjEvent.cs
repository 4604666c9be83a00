/*
 * Ties an interaction event to a PlayMaker FSM on a chosen object. CustomInit picks which FSM
 * component on playMakerObject to drive, and SendCustomEvent then puts that FSM into stateName.
 */
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class PlayMakerObjEvent:InteractEvent
    {
        public GameObject playMakerObject;
        public string fsmName;
        public string stateName;

        private PlayMakerFSM playMakerFSM;

        public override InteractEventType GetEventType()
        {
            return InteractEventType.PlayMakerObj;
        }

        protected override void CustomInit()
        {
            if(playMakerObject != null)
            {//有指定响应的Object，查其是否具有PlayMakerFSM Component
                PlayMakerFSM[] playMakerFSMs = playMakerObject.GetComponents<PlayMakerFSM>();
                if (playMakerFSMs.Length > 0)
                {//查到一个或多个PlayMakerFSM Component
                    // When the first FSM is taken, fsmName is overwritten with that FSM's real
                    // name, so an empty setting becomes the actual name.
                    if(playMakerFSMs.Length == 1 || fsmName == string.Empty)
                    {//对象只有一个PlayMakerFSM或未指定对应PlayMakerFSM的Name属性
                        playMakerFSM = playMakerFSMs[0];
                        fsmName = playMakerFSM.FsmName;
                    }
                    else
                    {//对象具有多个PlayMakerFSM，而且已指定对应PlayMakerFSM的Name属性
                        int i;
                        for(i = 0; i < playMakerFSMs.Length; ++i)
                        {//查找对应Name属性的PlayMakerFSM实例
                            if(playMakerFSMs[i].FsmName == fsmName)
                            {
                                break;
                            }
                        }
                        // The loop leaves i equal to the array length when no name matched, so
                        // playMakerFSM stays null.
                        if(i < playMakerFSMs.Length)
                        {//有查到对应要求的PlayMakerFSM
                            playMakerFSM = playMakerFSMs[i];
                        }
                    }
                }
            }
        }

        protected override void SendCustomEvent()
        {
            // Nothing happens unless an FSM was resolved and stateName is non-empty.
            if(playMakerFSM != null && stateName.Length > 0)
            {
                playMakerFSM.SetState(stateName);
            }
        }
    }
}
