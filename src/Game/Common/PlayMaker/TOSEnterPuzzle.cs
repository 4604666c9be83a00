/*
 * PlayMaker action that resolves its target object (the FSM owner or a chosen object), calls
 * EnterStage on that object's StageCommon component if it has one, and finishes in the same frame
 * whether or not the call was made.
 */
namespace Assets.Scripts.Game.Common.PlayMaker 
{
    using UnityEngine;
    using Assets.Scripts.Game.Common.GameLogic;

    [HutongGames.PlayMaker.ActionCategory("TOS")]
    public class TOSEnterPuzzle : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField]
		public HutongGames.PlayMaker.FsmOwnerDefault puzzle;

        public override void Reset()
        {
            puzzle = null;
        }

        public override void OnEnter()
        {
            GameObject puzzleGameObject = Fsm.GetOwnerDefaultTarget(puzzle);
            if (puzzleGameObject)
            {
                StageCommon stageCommon = puzzleGameObject.GetComponent<StageCommon>();
                if (stageCommon)
                {
                    stageCommon.EnterStage();
                }
            }

            Finish();
        }
    }
}
