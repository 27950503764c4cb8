// Stand-in for Unity's UnityEngine.Camera: holds its settings and maps points between world, viewport and screen
// with a plain perspective/orthographic projection; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        /// <summary>
        /// This is fixed at 16:9 unless set, whatever the Screen's size, while Unity's default
        /// aspect follows the camera's pixel width over its height.
        /// </summary>
        public float aspect { get; set; } = 16f / 9f;

        public static Camera main
        {
            get
            {
                foreach (Object o in EngineRuntime.FindAll(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        public static Camera current
        {
            // This gives the main camera, while Unity's Camera.current is the camera that is
            // rendering at that moment.
            get { return main; }
        }

        // Viewport point (0..1, 0..1, distance in front) of a world point.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            if (orthographic)
                return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = local.z == 0f ? 1E-06f : local.z;
            return new Vector3(0.5f + local.x / (2f * z * halfHeight * aspect), 0.5f + local.y / (2f * z * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.TransformDirection(local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, orthographic ? 0f : 1f));
            Vector3 origin = orthographic ? near : transform.position;
            Vector3 direction = orthographic ? transform.forward : near - transform.position;
            return new Ray(origin, direction);
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        /// <summary>
        /// Unity also names Nothing as 4, which has no name here.
        /// </summary>
        Depth = 3
    }
}
