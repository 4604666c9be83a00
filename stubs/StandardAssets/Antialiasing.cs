// Stand-in for Unity Standard Assets (Effects): the anti-aliasing image effect, kept as an enabled flag; nothing is rendered.
namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : UnityEngine.MonoBehaviour
    {
    }
}
