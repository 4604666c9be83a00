/*
 * Builds one-way nav mesh links for jump platforms: for each link line of every registered
 * JumpTransPlatform, the first active end point becomes both the trigger's next jump target and
 * the end of a link from the start point. BuildNavMeshLink keeps each valid link so
 * ClearNavMeshLink can remove them together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
	public class PassageWayPuzzleJumpPlatform : NavMeshSurfacesBuilder
	{
		public void BuildNavMeshLink()
		{
			NavMeshLinkData data = new NavMeshLinkData();
			data.agentTypeID = this.platformAgentTypeID;
			data.area = 0;
			data.bidirectional = false;
			// A negative cost modifier leaves the area's own cost in use, and zero width makes a
			// point-to-point link.
			data.costModifier = -1f;
			data.width = 0f;
			List<JumpTransPlatform> jumpTransPlatformList = JumpTransPlatform.GetJumpTransPlatformList();
			foreach (JumpTransPlatform jumpTransPlatform in jumpTransPlatformList)
			{
				for (int i = 0; i < jumpTransPlatform.jumpPoint.Length; i++)
				{
					JumpTransPlatform.LinkLine linkLine = jumpTransPlatform.jumpPoint[i];
					JumpPlatformTrigger component = linkLine.startPoint.gameObject.GetComponent<JumpPlatformTrigger>();
					for (int j = 0; j < linkLine.endPoint.Length; j++)
					{
						if (linkLine.endPoint[j].gameObject.activeInHierarchy && linkLine.endPoint[j].gameObject.activeSelf)
						{
							component.nextJumpPoint = linkLine.endPoint[j].position;
							// The link is placed at the origin with the end point's rotation, so
							// both ends are first taken into that rotation's local frame; AddLink
							// rotates them back to their world positions.
							Quaternion quaternion = Quaternion.Inverse(linkLine.endPoint[j].rotation);
							data.startPosition = quaternion * linkLine.startPoint.position;
							data.endPosition = quaternion * linkLine.endPoint[j].position;
							NavMeshLinkInstance item = NavMesh.AddLink(data, Vector3.zero, linkLine.endPoint[j].rotation);
							if (item.valid)
							{
								item.owner = this;
								this.navMeshLinkInstList.Add(item);
							}
							// Only the first active end point of each line gets a link.
							break;
						}
					}
				}
			}
		}

		public void ClearNavMeshLink()
		{
			foreach (NavMeshLinkInstance navMeshLinkInstance in this.navMeshLinkInstList)
			{
				navMeshLinkInstance.Remove();
			}
			this.navMeshLinkInstList.Clear();
		}

		private List<NavMeshLinkInstance> navMeshLinkInstList = new List<NavMeshLinkInstance>();
	}
}
