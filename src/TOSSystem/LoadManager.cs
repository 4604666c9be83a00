/*
 * A static field, so its value survives scene loads until it is overwritten.
 */
using TOSSystem.Serialization;

namespace TOSSystem
{
    // 旧版加载：下一个场景要恢复的数据
    public static class LoadManager
    {
        public static SceneData sceneData;
    }
}
