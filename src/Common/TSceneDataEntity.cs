/*
 * Plain data shapes for a scene save. The entity records a version, scene and key names, a puzzle
 * unit, and a hash string. The puzzle unit holds environment, object, player, camera and bag
 * states. The serializable chart maps original key names to converted ones for each scene.
 */
using Assets.Scripts.Common.Components;

namespace Assets.Scripts.Common
{
    public class TSceneDataEntity
    {
        public class TSceneDataPuzzleUnit
        {
            public TSceneDataEnvironmentUnit environmentUnit;
            public TSceneDataGameObjectUnit[] gameObjectUnitList = null;
            public TSceneDataCharacterUnit playerUnit = new TSceneDataCharacterUnit();
            public TSceneDataMainCameraUnit mainCamUnit = new TSceneDataMainCameraUnit();
            public TSceneDataBagManagerUnit bagManUnit = new TSceneDataBagManagerUnit();
            /// <summary>
            /// Defaults to -1, the same value the TSceneData index lookups use for "none".
            /// </summary>
            public int navMeshIndex = -1;
        }
        public string version;
        public string sceneName;
        public string keyName;
        public TSceneDataPuzzleUnit puzzleUnit;
        public string hash;
        public TSceneDataEntity()
        {
            hash = string.Empty;
        }
    }

    [System.Serializable]
    public class TKeyNameConverter
    {
        public string orgKeyName;
        public string convKeyName;
    }
    [System.Serializable]
    public class TSceneKeyNameChart
    {
        public string sceneName;
        public TKeyNameConverter[] keyNameConverters;
    }
}
