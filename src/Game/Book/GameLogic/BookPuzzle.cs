/*
 * A puzzle that switches the player to incline move mode while it runs. StartPuzzle broadcasts a
 * SetInclineMoveModeEvent that enables the mode at the configured angle. CompletePuzzle broadcasts
 * the same reused event with the mode disabled. Each then defers to the base class.
 */
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Book.GameLogic
{
    public class BookPuzzle : PuzzleCommon
    {
        public float inclineAngle = 45.0f;

        private SetInclineMoveModeEvent inclineMoveModeEvent = new SetInclineMoveModeEvent();

        public override void StartPuzzle()
        {
            if(null != TEventManager.instance)
            {
                inclineMoveModeEvent.enableInclineMoveMode = true;
                inclineMoveModeEvent.inclineAngle = inclineAngle;
                TEventManager.instance.SendEvent(inclineMoveModeEvent);
            }
            base.StartPuzzle();
        }
        public override void CompletePuzzle(string savePointName)
        {	
            if(null != TEventManager.instance)
            {
                inclineMoveModeEvent.enableInclineMoveMode = false;
                // Only the flag is cleared; the angle from the last start stays in the reused
                // event.
                TEventManager.instance.SendEvent(inclineMoveModeEvent);
            }
            base.CompletePuzzle(savePointName);
        }
    }
}
