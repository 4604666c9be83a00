// Stand-in for UnityEngine.AI: the whole world is walkable; SamplePosition answers the point itself, paths are straight lines,
// NavMeshAgent walks straight to its destination at its speed each frame, links and obstacles are kept as records.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public void ClearCorners() { m_Corners = new Vector3[0]; }
    }

    public struct NavMeshBuildSettings
    {
        public int agentTypeID { get; set; }
    }

    public struct NavMeshLinkData
    {
        public Vector3 startPosition { get; set; }
        public Vector3 endPosition { get; set; }
        public float costModifier { get; set; }
        public bool bidirectional { get; set; }
        public float width { get; set; }
        public int area { get; set; }
        public int agentTypeID { get; set; }
    }

    public struct NavMeshLinkInstance
    {
        internal int m_Id;

        public bool valid { get { return m_Id != 0 && NavMesh.s_Links.ContainsKey(m_Id); } }
        public Object owner
        {
            get { NavMesh.Link l; return NavMesh.s_Links.TryGetValue(m_Id, out l) ? l.owner : null; }
            set { NavMesh.Link l; if (NavMesh.s_Links.TryGetValue(m_Id, out l)) l.owner = value; }
        }
        public void Remove() { NavMesh.RemoveLink(this); }
    }

    public static class NavMesh
    {
        internal sealed class Link
        {
            public NavMeshLinkData data;
            public Vector3 position;
            public Quaternion rotation;
            public Object owner;
        }

        public const int AllAreas = -1;

        // The project's agent types and areas (its navigation settings).
        private static readonly string[] s_AgentTypes = { "Humanoid", "Platform" };
        private static readonly string[] s_Areas = { "Walkable", "Not Walkable", "Jump" };
        internal static readonly Dictionary<int, Link> s_Links = new Dictionary<int, Link>();
        private static int s_NextLink;

        public static int GetSettingsCount() { return s_AgentTypes.Length; }
        /// <summary>
        /// Agent type IDs equal their index here; in Unity only the Humanoid type has ID 0, and
        /// other agent types get arbitrary integer IDs.
        /// </summary>
        public static NavMeshBuildSettings GetSettingsByIndex(int index) { return new NavMeshBuildSettings { agentTypeID = index }; }
        public static string GetSettingsNameFromID(int agentTypeID)
        {
            return agentTypeID >= 0 && agentTypeID < s_AgentTypes.Length ? s_AgentTypes[agentTypeID] : null;
        }
        public static int GetAreaFromName(string areaName) { return System.Array.IndexOf(s_Areas, areaName); }

        /// <summary>
        /// maxDistance and areaMask are ignored in this stub; Unity returns false when no NavMesh
        /// point lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f };
            return true;
        }

        // No edges anywhere: the straight line from source to target is always clear.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition) };
            return false;
        }

        internal static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[] { sourcePosition, targetPosition };
            return true;
        }

        public static NavMeshLinkInstance AddLink(NavMeshLinkData link, Vector3 position, Quaternion rotation)
        {
            int id = ++s_NextLink;
            s_Links[id] = new Link { data = link, position = position, rotation = rotation };
            return new NavMeshLinkInstance { m_Id = id };
        }

        public static void RemoveLink(NavMeshLinkInstance handle) { s_Links.Remove(handle.m_Id); }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private float m_AngularSpeed = 120f;
        [SerializeField] private float m_StoppingDistance;
        [SerializeField] private bool m_UpdatePosition = true;
        [SerializeField] private bool m_UpdateRotation = true;
        private readonly NavMeshPath m_Path = new NavMeshPath();
        private bool m_HasPath;
        private bool m_IsStopped;
        private Vector3 m_Destination;
        private Vector3 m_Velocity;
        private Vector3? m_SimulatedPosition;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        /// <summary>
        /// Always false here because SetDestination fills the path at once; Unity may compute the
        /// path over later frames and report it as pending meanwhile.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return m_HasPath; } }
        public NavMeshPath path { get { return m_Path; } }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            NavMesh.CalculatePath(Position(), target, NavMesh.AllAreas, m_Path);
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Path.ClearCorners();
            m_Velocity = Vector3.zero;
        }

        // Off-mesh links are not traversed in the stand-in: nothing to complete.
        public void CompleteOffMeshLink() { }

        private Vector3 Position()
        {
            return m_UpdatePosition || !m_SimulatedPosition.HasValue ? transform.position : m_SimulatedPosition.Value;
        }

        internal override void EngineTick()
        {
            if (!m_HasPath)
                return;
            Vector3 from = Position();
            float remaining = Vector3.Distance(from, m_Destination);
            if (m_IsStopped || remaining <= m_StoppingDistance)
            {
                m_Velocity = Vector3.zero;
                if (remaining <= 1e-4f)
                    ResetPath();
                return;
            }
            // No acceleration: the agent moves at full speed from its first frame, unlike Unity's
            // agent, which speeds up by its acceleration and brakes near the goal.
            Vector3 next = Vector3.MoveTowards(from, m_Destination, m_Speed * Time.deltaTime);
            m_Velocity = Time.deltaTime > 0f ? (next - from) / Time.deltaTime : Vector3.zero;
            if (m_UpdatePosition)
                transform.position = next;
            else
                m_SimulatedPosition = next;
            Vector3 flat = new Vector3(m_Velocity.x, 0f, m_Velocity.z);
            if (m_UpdateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), m_AngularSpeed * Time.deltaTime);
            m_Path.m_Corners = new[] { next, m_Destination };
        }
    }

    /// <summary>
    /// This stub has no members, whereas Unity's obstacle has shape, size and carving settings and
    /// is avoided by agents.
    /// </summary>
    public sealed class NavMeshObstacle : Behaviour
    {
    }
}
