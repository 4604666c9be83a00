/*
 * Holds an inspector-edited list of key-to-event entries that TSoundRelationship gathers from its
 * children into one lookup.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Sound
{
    public class TSoundObjectCollection:MonoBehaviour
    {
        [System.Serializable]
        public class GameObjectForWiseName
        {
            public string key;
            public AK.Wwise.Event eventName;
            public GameObject gameobjct;
            public bool environmentAware = true;
        }

        public List<GameObjectForWiseName> relationCollection;

    }
}
