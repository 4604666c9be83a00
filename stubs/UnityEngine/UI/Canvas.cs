// Stand-in for UnityEngine.Canvas / RenderMode: the root of a UI tree; a root screen-space canvas's RectTransform is driven
// like Unity's (screen-sized, one unit per screen pixel, centred on the screen or facing its camera). Nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        [SerializeField] private float m_PlaneDistance = 100f;

        // The camera that maps this canvas to the screen (null: overlay, screen pixels are canvas units).
        internal Camera eventCamera
        {
            get { return renderMode == RenderMode.ScreenSpaceOverlay || (renderMode == RenderMode.ScreenSpaceCamera && worldCamera == null) ? null : worldCamera; }
        }

        internal override void EngineTick() { Drive(); }

        // Places the outermost canvas above t (if any) before its rectangles are mapped to the screen.
        internal static void DriveRoot(Transform t)
        {
            Canvas root = null;
            for (; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null) root = c;
            }
            if (root != null) root.Drive();
        }

        private void Drive()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || renderMode == RenderMode.WorldSpace || (rt.parent != null && rt.parent.GetComponentInParent<Canvas>() != null))
            {
                return;
            }
            Camera cam = eventCamera;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            if (cam == null)
            {
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one;
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                return;
            }
            float h = cam.pixelHeight;
            float scale = (cam.orthographic ? 2f * cam.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad)) / h;
            rt.sizeDelta = new Vector2(cam.pixelWidth, h);
            rt.rotation = cam.transform.rotation;
            rt.localScale = Vector3.one * scale;
            rt.position = cam.transform.position + cam.transform.forward * m_PlaneDistance;
        }
    }
}
