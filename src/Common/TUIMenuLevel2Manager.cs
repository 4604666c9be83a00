/*
 * Level-two menu controller that gathers its TMenuItem children, registers highlight and trigger
 * callbacks, and resets each item's visual state on activation. The first item is highlighted only
 * for joystick input.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class TUIMenuLevel2Manager : MonoBehaviour
	{
		private TMenuItem[] m_levelItems;

		/// <summary>
		/// Returns null before active; once the array is filled, each read collects the children
		/// again.
		/// </summary>
		public TMenuItem[] levelItems
		{
			get
			{
				if (m_levelItems != null)
				{
					m_levelItems = gameObject.GetComponentsInChildren<TMenuItem>();
				}
				return m_levelItems;
			}
		}

		public void active()
		{
			if (m_levelItems == null)
			{
				m_levelItems = gameObject.GetComponentsInChildren<TMenuItem>();
			}

			// Unlike the child lookup, which happens once, this registration runs on every call to
			// active.
			for (int i = 0; i < m_levelItems.Length; i++)
			{
				UnityEngine.Events.UnityAction<string, string> higAction = HightlightAction;
				UnityEngine.Events.UnityAction<string, string> trigAction = TriggerAction;
				m_levelItems[i].AddHightlightEvent(higAction);
				m_levelItems[i].AddTriggerEvent(trigAction);
			}

			for (int i = 0; i < m_levelItems.Length; i++)
			{
				if (TInputManager.instance.originInputType == TInputManager.InputType.Joystick && i == 0)
				{
					m_levelItems[i].Hightlight();
				}
				else
				{
					m_levelItems[i].Normal();
				}
			}
		}

		private void HightlightAction(string parentName, string aname)
		{
			for (int i = 0; i < m_levelItems.Length; i++)
			{
				if (m_levelItems[i].isHightlight == true)
				{
					m_levelItems[i].Normal();
				}
			}
		}

		private void TriggerAction(string parentName, string aname)
		{
			if ("MenuItem6".Equals(aname))
			{
			}
		}
	}
}
