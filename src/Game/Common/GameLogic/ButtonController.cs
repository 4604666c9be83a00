/*
 * A BaseController that triggers a PlayMaker state when clicked. Awake marks the type as Button
 * and finds, on playMakerObj, the first PlayMakerFSM whose FsmName equals playMakerName. OnClicked
 * then switches that FSM to stateName.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
    public class ButtonController : BaseController {
        /// <summary>
        /// 关联的playmaker对象
        /// </summary>
        public GameObject playMakerObj;

        public string playMakerName;//playmaker名
      
        public string stateName; //按键切换的状态
      
        private PlayMakerFSM playMaker;
      
        public PlayMakerFSM GetPlayMakerFSM() {
            return playMaker;
        }
        protected override void Awake() {
            base.Awake();
            _controllerType = ControllerType.Button;
            //从playmaker对象中获取对应名称的PlayMakerFSM
            if (playMakerObj) {
                PlayMakerFSM[] fsm = playMakerObj.GetComponents<PlayMakerFSM>();
                for (int i = 0; i < fsm.Length; i++) {
                    if (playMakerName == fsm[i].FsmName) {
                        playMaker = fsm[i];
                        break;
                    }
                }
            }
        }

      
        public virtual void OnClicked() {
            // Does nothing when no FSM matched or stateName is empty.
            if (playMaker != null && stateName.Length > 0) {
                playMaker.SetState(stateName);
            }
        }
    }
}
