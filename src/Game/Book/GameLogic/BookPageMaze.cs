/*
 * A stage that also drives a separately assigned PlayMaker FSM. On enter and on exit, it sets that
 * FSM to the stage's enter or exit state name, when both the FSM and the name are present, before
 * the base stage logic runs.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Book.GameLogic
{
	public class BookPageMaze : StageCommon
	{
		public PlayMakerFSM extentPlayMaker;

		public override void EnterStage()
		{
			if((null != extentPlayMaker) && !string.IsNullOrEmpty(enterStateName))
			{
				extentPlayMaker.SetState(enterStateName);
			}		
			base.EnterStage();
		}
		public override void ExitStage()
		{
			if((null != extentPlayMaker) && !string.IsNullOrEmpty(exitStateName))
			{
				extentPlayMaker.SetState(exitStateName);
			}
			base.ExitStage();
		}
	}
}
