/*
 * An InteractEvent that applies operatorType to the assigned PlayableDirector when fired: play,
 * pause, resume or stop. It reports its type as Cinemachine and needs no extra setup in
 * CustomInit.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class CinemachineEvent : InteractEvent
    {
        public PlayableDirector playableDirector;
        public OperatorType operatorType;

        public override InteractEventType GetEventType()
        {
            return InteractEventType.Cinemachine;
        }

        protected override void CustomInit()
        {
        }

        protected override void SendCustomEvent()
        {
            if (playableDirector != null)
            {
                // Nothing happens without a director or for an operatorType with no case here.
                switch (operatorType)
                {
                    case OperatorType.Play:
                        playableDirector.Play();
                        break;
                    case OperatorType.Pause:
                        playableDirector.Pause();
                        break;
                    case OperatorType.Resume:
                        playableDirector.Resume();
                        break;
                    case OperatorType.Stop:
                        playableDirector.Stop();
                        break;
                }
            }
        }
    }
}
