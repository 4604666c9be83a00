/*
 * Moves the player to within pickUpRadius of this object, then starts a left-hand FinalIK
 * interaction with pickUpItem. IKInteractionEvent messages bracket the interaction: a start event
 * is sent before it begins, and OnPickUp sends an end event and clears gamePlayer.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class PickUpItemController: IKTriggerController
    {
        public RootMotion.FinalIK.InteractionObject pickUpItem;
        public float pickUpRadius = 0.3f;

        #region private method
        IEnumerator PreIKProcess(GameObject player)
        {
            Vector3 deltaPos = transform.position - player.transform.position;
            Vector3 destDir = deltaPos.normalized;
            Vector3 destPos = Vector3.zero;
            // Example: a player 1.0 away with radius 0.3 is placed 0.3 short of the object on the
            // line towards it. A player already inside the radius keeps their position, and
            // destDir is passed along in either case.
            if (deltaPos.magnitude > pickUpRadius)
            {
                destPos = transform.position - destDir * pickUpRadius;
            }
            else
            {
                destPos = player.transform.position;
            }
            // Waits for the teleport coroutine to finish before the start event is sent.
            yield  return StartCoroutine(TeleportPlayerPosition(player, destPos, destDir));

            Assets.Scripts.Common.IKInteractionEvent ev = new Assets.Scripts.Common.IKInteractionEvent();
            ev.isStart = true;
            Assets.Scripts.Common.TEventManager.GetInstance().SendEvent(ev);

            var interactSystem = player.GetComponent<RootMotion.FinalIK.InteractionSystem>();
            interactSystem.StartInteraction(RootMotion.FinalIK.FullBodyBipedEffector.LeftHand, pickUpItem, true);

        }        override public void StartIKProcess()
        {
            // Does nothing without gamePlayer, which OnPickUp clears.
            if(gamePlayer)
            {
                StartCoroutine(PreIKProcess(gamePlayer));
            }
        }

        /// <summary>
        /// Sends the end event and clears gamePlayer, so StartIKProcess does nothing until a player
        /// is set again.
        /// </summary>
        void OnPickUp(Transform t)
        {
            Assets.Scripts.Common.IKInteractionEvent ev = new Assets.Scripts.Common.IKInteractionEvent();
            ev.isStart = false;
            Assets.Scripts.Common.TEventManager.GetInstance().SendEvent(ev);
            gamePlayer = null;
        }

        #endregion
    } 
}
