/*
 * Holds a scene's inspector-filled asset tables so saved data can refer to textures, materials,
 * game objects and shader property groups by integer index or name hash. Start builds the lookup
 * dictionaries from these arrays, so the Get methods find nothing until Start has run. Materials
 * come from two tables: the shared sceneMaterials, and per-renderer instances gathered from
 * instMatGameObjs. Indexes into the second table carry bit 16, so GetMaterialByIndex can route
 * them back. Misses are logged and answered with -1 or null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Cinemachine;

namespace Assets.Scripts.Common
{
    [System.Serializable]
    public class ShaderPropData
    {
        public string propName;
        public TSceneShaderPropertyType propType;
    }

    [System.Serializable]
    public class ShaderPropDataGroup
    {
        public string shaderName;
        public ShaderPropData[] shaderPropData;
    }

    public class TSceneData : MonoBehaviour
    {
        private const int maxObjectCount = 500;
        public bool autoLoadSaveData = false;
        public string autoLoadKeyName = string.Empty;
        public Transform[] rootList = new Transform[0];
        public GameObject character;
        public GameObject mainCamera;
        public CinemachineStateDrivenCamera[] drivenCameras = new CinemachineStateDrivenCamera[0];
        public GameObject[] navMeshObjects = new GameObject[0];
        public Material[] extraMaterials = new Material[0];

        public GameObject[] instMatGameObjs = new GameObject[0];
        private Material[] instMaterials = new Material[0];
        /// <summary>
        /// Maps a renderer material instance ID to its position in instMaterials.
        /// </summary>
        private Dictionary<int, int> instMatIdIndexMap = new Dictionary<int, int>();

        [HideInInspector]
        public GameObject[] sceneGameObjects = new GameObject[0];
        /// <summary>
        /// Unity does not serialize dictionaries, so these maps are filled in Start from the
        /// serialized arrays each time the scene loads.
        /// </summary>
        private Dictionary<int, int> gameObjInstIndexMap = new Dictionary<int, int>();
        public Texture[] sceneTextures = new Texture[0];
        /// <summary>
        /// Keyed by the texture name's string hash, so two textures with the same name resolve to
        /// the later index because Start assigns through the indexer.
        /// </summary>
        private Dictionary<int, int> texNameHashIndexMap = new Dictionary<int, int>();
        public Material[] sceneMaterials = new Material[0];
        private Dictionary<int, int> matInstIdIndexMap = new Dictionary<int, int>();
        public ShaderPropDataGroup[] shaderPropDataGroups = new ShaderPropDataGroup[0];
        private Dictionary<int, int> shaderHashIndexMap = new Dictionary<int, int>();
        public int loadWaitFrameCount = 60;
        private Dictionary<int, int> ignoreGameObjectsMap = new Dictionary<int, int>();

        #region UnLock
        /// <summary>
        /// Bit 16, value 65536, tags an instance-material index; for example, instance index 3 is
        /// encoded as 3 | 65536 = 65539. Scene material indexes must stay below 65536, or they
        /// would be read back as instance indexes.
        /// </summary>
        private const int instMatIndexMask = (1 << 16);
        #endregion

        #region Check
        public bool CheckIgnoreGameObject(GameObject obj)
        {
            if (ignoreGameObjectsMap.ContainsKey(obj.GetInstanceID()))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region API
        /// <summary>
        /// Rebuilds rootList from the active scene, which may be a different scene from the one
        /// this component belongs to.
        /// </summary>
        public void BuildRootGameObjects()
        {
            GameObject[] rootGoList = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
            rootList = new Transform[rootGoList.Length];
            for (int i = 0; i < rootList.Length; i++)
            {
                rootList[i] = rootGoList[i].transform;
            }
        }
        public ShaderPropDataGroup GetShaderProperties(string shaderName)
        {
            // Uses the same string hash as Start, so the shader name must match the group's
            // shaderName exactly.
            int shaderNameHash = shaderName.GetHashCode();
            int shaderPropDataGrpIndex = -1;
            if (shaderHashIndexMap.TryGetValue(shaderNameHash, out shaderPropDataGrpIndex))
            {
                return shaderPropDataGroups[shaderPropDataGrpIndex];
            }
            else
            {
                Debug.LogError("[Get ShaderProp Failed]" + shaderName);
            }
            return null;
        }
        public Texture GetTextureByName(string texName)
        {
            int index;
            if (texNameHashIndexMap.TryGetValue(texName.GetHashCode(), out index))
            {
                // An entry that exists by name but whose texture is now null is still returned as
                // null, with a different log message from an unknown name.
                if (sceneTextures[index] == null)
                {
                    Debug.Log("[Texture Losted]" + texName);
                }
                return sceneTextures[index];
            }
            else
            {
                Debug.Log("[Get Texture Failed]" + texName);
            }
            return null;
        }
        public int GetIndexByMaterial(Material mat)
        {
            if (mat == null)
                return -1;
            int index;
            if (matInstIdIndexMap.TryGetValue(mat.GetInstanceID(), out index))
            {
                return index;
            }

            // Scene materials are checked first, so a material present in both tables gets its
            // plain index.
            if (instMatIdIndexMap.TryGetValue(mat.GetInstanceID(), out index))
            {
                return index | TSceneData.instMatIndexMask;
            }

            Debug.Log("[Get Material Failed]" + mat.name);
            return -1;
        }
        public Material GetMaterialByIndex(int index)
        {
            if (index == -1)
                return null;
            if ((index & instMatIndexMask) != 0)
            {
                // Clears the tag bit, so 65539 becomes 3 before the instMaterials bounds check.
                index &= ~(1 << 16);
                if (index >= 0 && index < instMaterials.Length)
                {
                    return instMaterials[index];
                }
            }
            else
            {
                if (index >= 0 && index < sceneMaterials.Length)
                {
                    return sceneMaterials[index];
                }
            }
            Debug.LogError("[Get Material Failed][IndexOverFlow]" + index);
            return null;
        }
        public int GetIndexByGameObject(GameObject gameObj)
        {
            if (gameObj == null)
                return -1;
            int index;
            if (gameObjInstIndexMap.TryGetValue(gameObj.GetInstanceID(), out index))
            {
                return index;
            }
            else
            {
                Debug.LogError("[Get Game Object Failed]" + gameObj.name);
            }
            return -1;
        }
        public GameObject GetGameObjectByIndex(int index)
        {
            if (index == -1)
                return null;
            if (index >= 0 && index < sceneGameObjects.Length)
            {
                return sceneGameObjects[index];
            }
            else
            {
                Debug.LogError("[Get Game Object Failed][IndexOverFlow]" + index);
            }
            return null;
        }
        #endregion

        #region Internal
        void Start()
        {
            // Null texture slots are skipped, so those indexes can never be found by name.
            if (sceneTextures.Length > 0)
            {
                for (int i = 0; i < sceneTextures.Length; i++)
                {
                    if (sceneTextures[i] == null)
                        continue;
                    int hash = sceneTextures[i].name.GetHashCode();
                    texNameHashIndexMap[hash] = i;
                }
            }
            if (sceneMaterials.Length > 0)
            {
                for (int i = 0; i < sceneMaterials.Length; i++)
                {
                    if (sceneMaterials[i] == null)
                        continue;
                    int instanceId = sceneMaterials[i].GetInstanceID();
                    // Add requires each material to appear only once; a repeat throws and stops
                    // Start before the later tables are built.
                    matInstIdIndexMap.Add(instanceId, i);
                }
            }
            if (shaderPropDataGroups.Length > 0)
            {
                for (int i = 0; i < shaderPropDataGroups.Length; i++)
                {
                    // Each group must be non-null with a shaderName set, and shader names must be
                    // unique for Add to succeed.
                    int shaderNameHash = shaderPropDataGroups[i].shaderName.GetHashCode();
                    shaderHashIndexMap.Add(shaderNameHash, i);
                }
            }
            if (sceneGameObjects.Length > 0)
            {
                for (int i = 0; i < sceneGameObjects.Length; i++)
                {
                    if (sceneGameObjects[i] == null)
                        continue;
                    int instanceId = sceneGameObjects[i].GetInstanceID();
                    gameObjInstIndexMap.Add(instanceId, i);
                }
            }
            if (instMatGameObjs.Length > 0)
            {
                Renderer render;
                List<Material> tempInstMatList = new List<Material>();
                int temCount = 0;
                for (int i = 0; i < instMatGameObjs.Length; i++)
                {
                    if (instMatGameObjs[i] == null)
                        continue;
                    render = instMatGameObjs[i].GetComponent<Renderer>();
                    if (render == null)
                        continue;
                    // Renderer.materials returns this renderer's own material instances, so their
                    // IDs differ from the shared assets in sceneMaterials.
                    Material[] mats = render.materials;
                    for (int j = 0; j < mats.Length; j++)
                    {
                        int instanceId = mats[j].GetInstanceID();
                        // A material already seen keeps its first index, and temCount advances
                        // only for new ones, which keeps instMaterials aligned with the map. For
                        // example, renderers [A, B] and [B, C] give A=0, B=1, C=2.
                        if (instMatIdIndexMap.ContainsKey(instanceId))
                        {
                            continue;
                        }
                        instMatIdIndexMap.Add(instanceId, temCount);
                        tempInstMatList.Add(mats[j]);
                        temCount++;
                    }
                }
                instMaterials = tempInstMatList.ToArray();
            }
        }
        #endregion
    }
}
