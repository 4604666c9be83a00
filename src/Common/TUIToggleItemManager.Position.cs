/*
 * Projects a world point through Camera.main into screen space, then into the bag content rect's
 * local space using the UI camera; Camera.main must exist.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    public partial class TUIToggleItemManager
    {
        // 世界坐标转换为背包内容节点下的局部坐标
        private void WorldToRectTransform(Vector3 worldPos, out Vector2 localPos)
        {
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(TMonoSingleton<TUIManager>.instance.uibagManager.bagContent.GetComponent<RectTransform>(), screenPoint, TMonoSingleton<TUIManager>.instance.uiCamera, out localPos);
        }
    }
}
