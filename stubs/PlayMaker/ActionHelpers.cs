// Stand-in for PlayMaker: ActionHelpers (helpers the actions share) and FsmTime (PlayMaker's clock).
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public static class ActionHelpers
    {
        public static Texture2D WhiteTexture { get { return Texture2D.whiteTexture; } }

        public static int LayerArrayToLayerMask(FsmInt[] layers, bool invert)
        {
            int mask = 0;
            foreach (FsmInt layer in layers)
                mask |= 1 << layer.Value;
            return invert ? ~mask : mask;
        }
    }

    public static class FsmTime
    {
        public static float RealtimeSinceStartup { get { return Time.realtimeSinceStartup; } }
    }
}
