/*
 * Serializable record of a scene name, an index and a position, with no behaviour.
 */
using UnityEngine;

namespace TOSSystem.Serialization
{
    [System.Serializable]
    public class SceneData
    {
        public string sceneName;
        public int sceneIndex;
        public Vector3 position;
    }
}
