using UnityEngine;

namespace TOSSystem
{
    // 旧版背包的物品目标：接受名为 targetName 的物品，成功后驱动 playMakerFSM
    public class UIItemTarget : MonoBehaviour
    {
        public string targetName;
        public PlayMakerFSM playMakerFSM;

        public bool CheckTarget(string itemName)
        {
            // Exact, case-sensitive match; a null item name never matches, even when targetName is
            // null.
            return itemName != null && itemName == targetName;
        }
    }
}
