/*
 * Forwards clicks on one chapter image to the TLevelCheckpoint on its parent. It turns the image's
 * own name into its position in the active scene names and passes that to ClickIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Common
{
    public class TLevelCheckpointItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        private TLevelCheckpoint m_LevelCheckpoint;

        private void Awake()
        {
            // The direct parent must carry the TLevelCheckpoint component.
            m_LevelCheckpoint = transform.parent.GetComponent<TLevelCheckpoint>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (TPrefabSingleton<TInputManager>.GetInstance().inputType != TInputManager.InputType.Joystick)
            {
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (TPrefabSingleton<TInputManager>.GetInstance().inputType != TInputManager.InputType.Joystick)
            {
            }
        }

        private void OnMouseEnter()
        {
            if (TPrefabSingleton<TInputManager>.GetInstance().inputType != TInputManager.InputType.Joystick)
            {
            }
        }

        private void OnMouseExit()
        {
            if (TPrefabSingleton<TInputManager>.GetInstance().inputType != TInputManager.InputType.Joystick)
            {
            }
        }


        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored under joystick control; otherwise the first active scene whose
            // name equals this object's name gives the index, and with no match nothing is called.
            if (TPrefabSingleton<TInputManager>.GetInstance().inputType != TInputManager.InputType.Joystick)
            {
                string[] activeSceneNames=TMonoSingleton<TUIManager>.instance.gameScenes.activeSceneNames;
                for (int i = 0; i < activeSceneNames.Length; i++)
                {
                    if (gameObject.name.Equals(activeSceneNames[i]))
                    {
                        int index=i;
                        m_LevelCheckpoint.ClickIndex(index);
                        break;
                    }
                }
            }
        }
    }
}
