/*
 * Exposes a PlayMaker action that sets lightsStyle on the LightsBlink of a chosen object and
 * finishes at once.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Assets.Scripts.Game.Attric.GameLogic;

namespace Assets.Scripts.Game.Attric.PlayMaker
{
    [ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Change lights style")]
    public class TLightsStyle : FsmStateAction
    {
        public FsmGameObject lightController;
        public FsmInt style;

        public override void Reset()
        {
            lightController = null;
            // -1 matches no style, so an action left at this default stores it without changing
            // the lights.
            style = -1;
        }

        public override void OnEnter()
        {
            GameObject go = lightController.Value;

            if(go)
            {
                LightsBlink blinker = go.GetComponent<LightsBlink>();
                if(blinker)
                {
                    blinker.lightsStyle = style.Value;
                }
            }

            Finish();
        }
    }
}
