// Stand-in for UnityEngine Camera: projection settings kept; world/screen/viewport conversions and rays computed from the transform,
// the projection (perspective or orthographic, or a set matrix) and the screen size. Nothing is drawn; OnPreRender/OnPostRender reach the camera's scripts each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private RenderTexture m_TargetTexture;
        private RenderTexture m_BufferTexture;
        private bool m_CustomProjection;
        private Matrix4x4 m_Projection;
        private float m_Aspect = -1f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }

        /// <summary>
        /// Only the colour buffer's texture is kept, to size the view; the depth buffer argument is
        /// ignored here.
        /// </summary>
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
        {
            m_BufferTexture = colorBuffer.m_Texture;
        }

        private Vector2 TargetSize()
        {
            RenderTexture t = m_TargetTexture != null ? m_TargetTexture : m_BufferTexture;
            return t != null ? new Vector2(t.width, t.height) : new Vector2(Screen.width, Screen.height);
        }

        public Rect pixelRect
        {
            get
            {
                Vector2 s = TargetSize();
                return new Rect(m_Rect.x * s.x, m_Rect.y * s.y, m_Rect.width * s.x, m_Rect.height * s.y);
            }
            set
            {
                Vector2 s = TargetSize();
                m_Rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                    return m_Aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_CustomProjection)
                    return m_Projection;
                if (m_Orthographic)
                {
                    float h = m_OrthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, m_NearClipPlane, m_FarClipPlane);
                }
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
            set
            {
                m_Projection = value;
                m_CustomProjection = true;
            }
        }

        public void ResetProjectionMatrix() { m_CustomProjection = false; }

        // View space looks down -Z (right-handed), as in Unity.
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = Mathf.Abs(clip.w) > 1e-8f ? clip.w : 1e-8f;
            return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -v.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        // Camera-space points where the viewport point's line of sight meets the near and far clip planes.
        private void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
            near = inv.MultiplyPoint(new Vector3(x, y, -1f));
            far = inv.MultiplyPoint(new Vector3(x, y, 1f));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near, far;
            Unproject(position, out near, out far);
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 a = toWorld.MultiplyPoint(near), b = toWorld.MultiplyPoint(far);
            return new Ray(a, b - a);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // The frame's (unseen) draw: the enabled scripts on the camera's object get OnPreRender before it and OnPostRender after it.
        internal override void EngineTick()
        {
            // Only these two messages are sent; Unity also sends OnPreCull and OnRenderImage to
            // the camera's scripts during its render.
            Component[] scripts = gameObject.m_Components.ToArray();
            foreach (string message in new[] { "OnPreRender", "OnPostRender" })
                foreach (Component c in scripts)
                    if (c is MonoBehaviour && c.m_EnabledState && !c.m_Destroyed) Engine.Call(c, message);
        }
    }
}
