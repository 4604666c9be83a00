/*
 * Starts the puzzle after resetting the PuzzlePlatforms component on the same object, when one is
 * present.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
	public class PassageWayPuzzlePlatforms : PuzzleCommon
	{
		private void Awake()
		{
			this.platformStage = base.GetComponent<PuzzlePlatforms>();
		}

		public override void StartPuzzle()
		{
			if (this.platformStage)
			{
				this.platformStage.InitStage();
			}
			base.StartPuzzle();
		}

		private PuzzlePlatforms platformStage;
	}
}
