/*
 * Serializable start and end transform pair, editable in the Unity inspector.
 */
namespace Assets.Scripts.Game.Common.GameLogic {
    using UnityEngine;
    [System.Serializable]
    public class TransformPair {
        public Transform startPoint = null;
        public Transform endPoint = null;
    }
}
