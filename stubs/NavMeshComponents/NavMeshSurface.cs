// Stand-in for Unity's NavMeshComponents: a surface that records when its navigation mesh was built.
namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
        public bool built { get; private set; }

        public void BuildNavMesh()
        {
            // Only sets built; Unity's NavMeshSurface bakes a navigation mesh here.
            built = true;
        }
    }
}
