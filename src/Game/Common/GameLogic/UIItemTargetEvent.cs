/*
 * Adds or removes the name of its enclosing UI item target in the system UI manager's active
 * target names, depending on isActive. Awake caches the manager and the name. SendCustomEvent,
 * called through the InteractEvent base, then uses both.
 */
using UnityEngine;

using TOSSystem;

namespace Assets.Scripts.Game.Common.GameLogic
{
	public class UIItemTargetEvent : InteractEvent
	{
		TOSSystem.SystemManager m_SystemManager;
		string m_ItemName;

		public bool isActive;

		//===============================================
		public UIItemTargetEvent()
		{

		}

		//===============================================
		public override InteractEventType GetEventType()
		{
			return InteractEventType.UIItemTarget;
		}

		//===============================================
		void Awake()
		{
			m_SystemManager = GameObject.Find("SystemManager").GetComponent<TOSSystem.SystemManager>();

			// GetComponentInParent checks this object first, then its ancestors.
			UIItemTarget target = gameObject.GetComponentInParent<TOSSystem.UIItemTarget>();

			if (target != null)
			{
				m_ItemName = target.targetName;
			}
		}

		//===============================================
		protected override void CustomInit()
		{

		}

		//===============================================
		protected override void SendCustomEvent()
		{
			// The name stays null when Awake found no UIItemTarget, so the event only logs an
			// error.
			if (m_ItemName == null)
			{
				Debug.LogError("m_ItemName is null");
				return;
			}

			// A public field, so it is set from outside this class.
			if (isActive)
			{
				m_SystemManager.uiManager.AddActiveTargetName(m_ItemName);
				Debug.Log("add " + m_ItemName);
			}
			else
			{
				m_SystemManager.uiManager.RemoveActiveTargetName(m_ItemName);
				Debug.Log("remove " + m_ItemName);
			}
			Debug.Log("UIManagerEvent SendCustomEvent");
		}



	} // class UIItemTargetEvent

} // namespace Assets.Scripts.Game.Common.GameLogic
