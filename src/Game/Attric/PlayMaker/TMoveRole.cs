/*
 * Exposes a PlayMaker action that calls MoveRole on the AtticPuzzle03 of a chosen object and
 * finishes in the same frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Assets.Scripts.Game.Attric.GameLogic;

namespace Assets.Scripts.Game.Attric.PlayMaker
{
    [ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Move Role")]
    public class TMoveRole : FsmStateAction
    {
        public FsmGameObject puzzleObj;

        public override void Reset()
        {
            puzzleObj = null;
        }

        public override void OnEnter()
        {
            GameObject go = puzzleObj.Value;
            if(go)
            {
                AtticPuzzle03 puzzle = go.GetComponent<AtticPuzzle03>();
                if (puzzle)
                {
                    puzzle.MoveRole();
                }
            }

            // Finishes even when the object or component is missing, so the state never waits on
            // this action.
            Finish();
        }
    }
}
