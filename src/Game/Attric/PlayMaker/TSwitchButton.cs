/*
 * A PlayMaker action. When its state is entered, it finds the AtticPuzzle03 component on the
 * assigned object and passes the configured button index to SwitchButton. It then finishes at
 * once. If the object or the component is missing, the call is skipped.
 */
using Assets.Scripts.Game.Attric.GameLogic;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Assets.Scripts.Game.Attric.PlayMaker
{
    [ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Move Role")]
    public class TSwitchButton : FsmStateAction
    {
        public FsmGameObject puzzleObj;
        public FsmInt buttonIndex;

        public override void Reset()
        {
            puzzleObj = null;
            // If the index is left unset, -1 is passed through as is.
            buttonIndex = -1;
        }

        public override void OnEnter()
        {
            if (puzzleObj.Value)
            {
                AtticPuzzle03 atticPuzzle03 = puzzleObj.Value.GetComponent<AtticPuzzle03>();
                if (atticPuzzle03)
                {
                    atticPuzzle03.SwitchButton(buttonIndex.Value);
                }
            }

            Finish();
        }
    }
}
