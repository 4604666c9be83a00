/*
 * Passes scene records to a SceneSerializationService, creating a new service for each call.
 * Records are saved under their scene name and read back by name or all at once.
 */
using UnityEngine;
using System.Collections.Generic;
using TOSSystem.Serialization;

namespace TOSSystem
{
    public class DataManager : MonoSingleton<DataManager>
    {
        public List<SceneData> data; 
		
        void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Round-trips a sample record named "a" through save and load, then logs the loaded copy.
        /// </summary>
        public void test()
        {
            SceneSerializationService ssz = new SceneSerializationService();
            SceneData sceneData = new SceneData();
            sceneData.sceneName = "a";
            sceneData.sceneIndex = 10;
            sceneData.position = new Vector3(-3.8f, -0.35f, -2.8f);
            ssz.SaveWithScenename(sceneData, "a");
            sceneData = ssz.GetDataWithScenename("a");
            Debug.Log(sceneData);
        }

        public void SetSceneData(SceneData entity)
        {
            SceneSerializationService ssz = new SceneSerializationService();
            // The record's own sceneName is the storage key, so reading it back needs that same
            // name.
            ssz.SaveWithScenename(entity,entity.sceneName);
        }

        public List<SceneData> GetSceneDataList() {
            List<SceneData> rtnSceneData = new List<SceneData>();

            SceneSerializationService ssz = new SceneSerializationService();
            // Builds the list by loading each stored name in turn, in the order GetScenedataNames
            // returns them.
            foreach (string name in ssz.GetScenedataNames())
            {
				
                SceneData sceneData = ssz.GetDataWithScenename(name);
				rtnSceneData.Add(sceneData);
				
            }

			return rtnSceneData;
        }

		public SceneData GetDataWithScenename (string s) {
			SceneSerializationService ssz = new SceneSerializationService();
            SceneData rtnSceneData = ssz.GetDataWithScenename(s);
			return rtnSceneData;
        }
    }
}
