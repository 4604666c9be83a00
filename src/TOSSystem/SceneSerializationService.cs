/*
 * Saves and loads SceneData as JSON, one file per given scene name with the .scenedata extension,
 * in a SceneData folder under persistentDataPath. Saving copies the data into a private record
 * that stores the position as a three-float array, and loading rebuilds SceneData from that
 * record. GetScenedataNames lists saved names by taking the file names without their extension.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TOSSystem.Serialization;
using UnityEngine;

namespace TOSSystem
{
    // 旧版存档：每个场景一个 json 文件，文件名即场景名
    public class SceneSerializationService
    {
        private const string kExtension = ".scenedata";

        private class SceneRecord
        {
            public string sceneName;
            public int sceneIndex;
            public float[] position;
        }

        private static string folder
        {
            get { return Path.Combine(Application.persistentDataPath, "SceneData"); }
        }

        /// <summary>
        /// The file is named by the sceneName argument, not data.sceneName, so the two can differ;
        /// WriteAllText replaces any earlier file of that name.
        /// </summary>
        public void SaveWithScenename(SceneData data, string sceneName)
        {
            Directory.CreateDirectory(folder);
            SceneRecord record = new SceneRecord();
            record.sceneName = data.sceneName;
            record.sceneIndex = data.sceneIndex;
            record.position = new float[] { data.position.x, data.position.y, data.position.z };
            File.WriteAllText(Path.Combine(folder, sceneName + kExtension), JsonConvert.SerializeObject(record));
        }

        public SceneData GetDataWithScenename(string sceneName)
        {
            string path = Path.Combine(folder, sceneName + kExtension);
            if (!File.Exists(path))
            {
                // No saved file gives null, so callers must check for it.
                return null;
            }
            SceneRecord record = JsonConvert.DeserializeObject<SceneRecord>(File.ReadAllText(path));
            SceneData data = new SceneData();
            data.sceneName = record.sceneName;
            data.sceneIndex = record.sceneIndex;
            // Reads exactly three floats, in x, y, z order as written on save.
            data.position = new Vector3(record.position[0], record.position[1], record.position[2]);
            return data;
        }

        public IEnumerable<string> GetScenedataNames()
        {
            if (!Directory.Exists(folder))
            {
                // With no folder yet there is nothing saved, so the sequence is empty rather than
                // failing in GetFiles; the check runs when enumeration starts, not at the call.
                yield break;
            }
            foreach (string file in Directory.GetFiles(folder, "*" + kExtension))
            {
                yield return Path.GetFileNameWithoutExtension(file);
            }
        }
    }
}
