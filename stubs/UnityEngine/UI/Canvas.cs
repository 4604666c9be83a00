// Stand-in for UnityEngine.Canvas / RenderMode: the root of a UI tree with its render mode and camera (nothing is drawn).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;

        // The camera that maps this canvas to the screen (null: overlay, screen pixels are canvas units).
        internal Camera eventCamera
        {
            get { return renderMode == RenderMode.ScreenSpaceOverlay || (renderMode == RenderMode.ScreenSpaceCamera && worldCamera == null) ? null : worldCamera; }
        }
    }
}
