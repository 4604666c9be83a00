/*
 * Keeps the registered controllers, sweeping out destroyed ones on each Register, and gives a
 * controller a button instantiated under this object when it has none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
    // 场景按钮的UI载体：为每个注册的UIButtonController创建按钮
    public class TUIButtonsManager : MonoBehaviour
    {
        private readonly List<UIButtonController> m_Controllers = new List<UIButtonController>();

        public void Register(UIButtonController controller)
        {
            // 清理已销毁场景留下的按钮
            for (int i = m_Controllers.Count - 1; i >= 0; i--)
            {
                // Unity's == treats a destroyed controller as null while its managed fields stay
                // readable, so its old button is still reachable here.
                if (m_Controllers[i] == null)
                {
                    if (m_Controllers[i].uiButton != null)
                    {
                        Destroy(m_Controllers[i].uiButton.gameObject);
                    }
                    m_Controllers.RemoveAt(i);
                }
            }

            // A button is made once per controller, parented here and named buttonName; without a
            // prefab none is made.
            if (controller.uiButton == null && controller.buttonPrefab != null)
            {
                GameObject button = Instantiate(controller.buttonPrefab, transform);
                button.name = controller.buttonName;
                controller.uiButton = button.GetComponent<Button>();
            }

            // Repeated Register calls add no duplicate entry.
            if (!m_Controllers.Contains(controller))
            {
                m_Controllers.Add(controller);
            }
        }
    }
}
