// Stands in for Unity's rendering side: Screen, Camera (orthographic projection math only), Ray, Renderer,
// SpriteRenderer, LineRenderer, ParticleSystem, Canvas, Graphics, Gizmos and RectTransformUtility.
// Nothing is drawn: renderers keep what they are told, particles are not emitted, Blit and gizmos do nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    // A portrait phone screen.
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, whereas Unity reports the size of the actual window or
        /// display.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    // Always orthographic, as the game's 2D cameras are; scale of the camera's transform is ignored.
    public class Camera : Behaviour
    {
        private static readonly List<Camera> _enabledCameras = new List<Camera>();

        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private float _nearClipPlane = 0.3f;

        // The first enabled camera tagged "MainCamera", or else the first enabled camera (destroyed ones are dropped).
        public static Camera main
        {
            get
            {
                _enabledCameras.RemoveAll(c => c == null);
                var tagged = _enabledCameras.Find(c => c.gameObject.tag == "MainCamera");
                // When no enabled camera is tagged MainCamera this falls back to the first enabled
                // one, whereas Unity's Camera.main gives null in that case.
                return tagged != null ? tagged : _enabledCameras.Count > 0 ? _enabledCameras[0] : null;
            }
        }

        public Rect rect
        {
            get { return _rect; }
            set { _rect = value; }
        }

        public float aspect
        {
            get { return Screen.width * _rect.width / (Screen.height * _rect.height); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float viewportX = local.x / (2f * _orthographicSize * aspect) + 0.5f;
            float viewportY = local.y / (2f * _orthographicSize) + 0.5f;
            return new Vector3((_rect.x + viewportX * _rect.width) * Screen.width, (_rect.y + viewportY * _rect.height) * Screen.height, local.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            var local = new Vector3((position.x - 0.5f) * 2f * _orthographicSize * aspect, (position.y - 0.5f) * 2f * _orthographicSize, _nearClipPlane);
            return new Ray(transform.position + transform.rotation * local, transform.rotation * Vector3.forward);
        }

        private void OnEnable()
        {
            _enabledCameras.Add(this);
        }

        private void OnDisable()
        {
            _enabledCameras.Remove(this);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;

        // Nothing is culled: an enabled renderer in an active object counts as seen.
        public bool isVisible
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        // The sprite's bounds scaled by the transform (rotation ignored).
        public override Bounds bounds
        {
            get
            {
                if (_sprite == null)
                {
                    return base.bounds;
                }
                Vector3 scale = transform.lossyScale;
                Bounds local = _sprite.bounds;
                return new Bounds(transform.position + Vector3.Scale(local.center, scale), Vector3.Scale(local.size, scale));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];
        private Color _startColor = Color.white;
        private Color _endColor = Color.white;
        private float _startWidth = 1f;
        private float _endWidth = 1f;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref _positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public void SetColors(Color start, Color end)
        {
            _startColor = start;
            _endColor = end;
        }

        public void SetWidth(float start, float end)
        {
            _startWidth = start;
            _endWidth = end;
        }
    }

    public class ParticleSystem : Component
    {
        public void Emit(int count)
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [SerializeField] private Camera _worldCamera;

        public Camera worldCamera
        {
            get { return _worldCamera; }
            set { _worldCamera = value; }
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}
