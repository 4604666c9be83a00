/*
 * Turns clicks on this shadow wall into ground clicks on a set of start/end segments. For each
 * pair, it projects the segment and the click position onto this object's right axis. The first
 * pair whose projected span contains the click yields a point at the same fraction along that
 * pair's full 3D segment. That point is sent as a ground click event. Listener registration and
 * removal are skipped when no event manager instance exists.
 */
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class ShadowWallClickBoard : MonoBehaviour
    {
        public TransformPair[]                  transformPairs;

        /// <summary>
        /// A single event object is reused for every click, so its sourcePosition is overwritten on
        /// each send.
        /// </summary>
        private GroundClickEvent                evGroundClick = new GroundClickEvent();

        #region Behaviour Functions
        void Start()
        {
            if (TEventManager.GetInstance())
                TEventManager.GetInstance().RegisterEventListener(TGameObjEventType.EventType_ShadowWallClick, OnShadowWallClicked);
        }

        void OnDestroy()
        {
            if (TEventManager.GetInstance())
                TEventManager.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_ShadowWallClick, OnShadowWallClicked);
        }
        #endregion

        #region Event Process Functions
        void OnShadowWallClicked(TGameObjEvent eventData)
        {
            ShadowWallClickEvent evShadowWallClick = (ShadowWallClickEvent)eventData;
            // Every shadow-wall click is broadcast to all listeners, so each board ignores events
            // raised for other walls.
            if (evShadowWallClick.shadowWallObject != gameObject)
                return;

            bool isOnBoard = false;
            float distToStart;
            float dirLength;
            float ratio = 0;
            for (int i = 0; i < transformPairs.Length; ++i) {
                // Both lengths are signed distances along transform.right, so only the sideways
                // position of the click matters; height and depth are ignored.
                dirLength = Vector3.Dot(transformPairs[i].endPoint.position - transformPairs[i].startPoint.position, transform.right);
                distToStart = Vector3.Dot(evShadowWallClick.sourcePosition - transformPairs[i].startPoint.position, transform.right);

                // A segment may run in either direction along the right axis, so the containment
                // test is mirrored for negative lengths. A pair whose length is zero never
                // matches.
                if (dirLength > 0) {
                    if (distToStart >= 0 && distToStart < dirLength)
                        isOnBoard = true;
                }
                else if (dirLength < 0) {
                    if (distToStart <= 0 && distToStart > dirLength)
                        isOnBoard = true;
                }

                if (isOnBoard) {
                    // The projected distance and length always share a sign here, so the ratio
                    // lies in [0, 1). For example, a length of 4 and a distance of 1 give 0.25,
                    // and so do -4 and -1. The point is placed 25% of the way from start to end.
                    ratio = Mathf.Abs(distToStart / dirLength);
                    evGroundClick.sourcePosition = transformPairs[i].startPoint.position +
                        (transformPairs[i].endPoint.position - transformPairs[i].startPoint.position) * ratio;

                    // Only the first matching pair sends an event; if no pair contains the click,
                    // nothing is sent.
                    TEventManager.GetInstance().SendEvent(evGroundClick);
                    break;
                }
            }
        }

        #endregion
    }
}
