/*
 * When clicked outside joystick mode, finds this item's position among the TLevelImageItem
 * components under its parent and passes it to the TLevel three parents up. In TLevelGamePlay, 0
 * steps the highlighted row down and any other index steps it up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Common
{
	public class TLevelImageItem : MonoBehaviour,IPointerClickHandler {

		private TLevelImageItem m_LevelImageItem;
		private TLevel m_Level;

		private void Awake ()
		{
			m_LevelImageItem = GetComponent<TLevelImageItem>();
			// This expects the owning TLevel to sit exactly three parents above.
			m_Level = transform.parent.parent.parent.GetComponent<TLevel>();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if(TPrefabSingleton<TInputManager>.GetInstance().inputType != TInputManager.InputType.Joystick)
			{
				var items = transform.parent.GetComponentsInChildren<TLevelImageItem>();
				for (int i = 0; i < items.Length; i++)
				{
					if(items[i] == m_LevelImageItem)
					{
						Debug.Log("OnPointerClick:"+i);
						m_Level.UpdateItemChildWithIndex(i);
						break;
					}
				}
			}
		}
	}
}
