// Stand-in for spine-unity: the host's setting for how long a Spine animation plays (there is no skeleton data).
namespace UnityEngine
{
    public static partial class Host
    {
        public static float SpineAnimationDuration = 1f;
    }
}
