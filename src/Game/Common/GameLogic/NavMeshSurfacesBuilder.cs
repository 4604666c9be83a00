/*
 * Rebuilds the NavMesh of each listed surface on request. At Awake it finds the agent type whose
 * settings are named "Platform" and keeps its ID for subclasses.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class NavMeshSurfacesBuilder : MonoBehaviour
    {
        public NavMeshSurface[] surfaces;

        protected int platformAgentTypeID;

        protected virtual void Awake()
        {
            int cnt = NavMesh.GetSettingsCount();
            for (int i = 0; i < cnt; ++i)
            {
                int agentId = NavMesh.GetSettingsByIndex(i).agentTypeID;
                string name = NavMesh.GetSettingsNameFromID(agentId);
                if (name  == "Platform")
                {
                    // Stops at the first match; with no match, platformAgentTypeID stays 0.
                    platformAgentTypeID = agentId;
                    break;
                }
            }
        }

        public void BuildNavigation()
        {
            for (int cnt = 0; cnt < surfaces.Length; ++cnt)
            {
                surfaces[cnt].BuildNavMesh();
            }
        }

        public void ClearNavigation()
        {

        }
    }
}
