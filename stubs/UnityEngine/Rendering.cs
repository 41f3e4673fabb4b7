// Stand-in for Unity's cameras, rendering and physics components (engine): Camera (perspective, field of view 60,
// on Screen.width x Screen.height), RectTransformUtility, Renderer/MeshRenderer/LineRenderer,
// Collider/BoxCollider, Rigidbody, Animator, Material, Shader, Texture/Texture2D, Sprite, RenderSettings, LayerMask,
// Canvas and CanvasGroup.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main => Engine.objects.Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.isActiveAndEnabled);

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>Half the height seen at that depth (field of view 60).</summary>
        private static float HalfHeight(float depth) => depth * MathF.Tan(MathF.PI / 6);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(p.z);
            return new Vector3((p.x / (h * aspect) + 1) / 2 * Screen.width, (p.y / h + 1) / 2 * Screen.height, p.z);
        }

        /// <summary>position.z: the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * CameraPoint(position);

        /// <summary>The screen point at that distance, in the camera's own axes.</summary>
        internal Vector3 CameraPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            return new Vector3((position.x / Screen.width * 2 - 1) * h * aspect, (position.y / Screen.height * 2 - 1) * h, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the screen point's ray (from the camera; without one straight along z) meets the rect's plane.</summary>
        private static bool ScreenPointToWorldPoint(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0), direction = Vector3.forward;
            if (cam != null)
            {
                origin = cam.transform.position;
                direction = cam.transform.rotation * cam.CameraPoint(new Vector3(screenPoint.x, screenPoint.y, 1));
            }
            Vector3 normal = rect.forward;
            float d = Vector3.Dot(direction, normal);
            worldPoint = Vector3.zero;
            if (Mathf.Abs(d) < 1e-6f) return false;
            worldPoint = origin + direction * (Vector3.Dot(rect.position - origin, normal) / d);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPoint(rect, screenPoint, cam, out Vector3 world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
    }

    public class Renderer : Component
    {
        public Material material;
        /// <summary>The mesh's bounds in local space (a unit cube unless set).</summary>
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The world axis-aligned box around localBounds.</summary>
        public Bounds bounds => WorldBounds(transform, localBounds);

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var world = new Bounds(t.TransformPoint(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z)));
            }
            return world;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] positions = new Vector3[2];
        public float startWidth, endWidth;
        public Color startColor, endColor;

        public int positionCount { set { Array.Resize(ref positions, value); } }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => Renderer.WorldBounds(transform, new Bounds(center, size));
    }

    public enum CollisionDetectionMode { Discrete }

    public class Rigidbody : Component
    {
        public bool useGravity, isKinematic;
        public CollisionDetectionMode collisionDetectionMode;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Speed starts at 0 here, whereas Unity's Animator starts at 1.
        /// </summary>
        public float speed;
    }

    public class Shader : Object
    {
        /// <summary>
        /// A new Shader comes back for any name, even one that matches no shader. Unity's
        /// Shader.Find returns null in that case.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Texture mainTexture;
        /// <summary>
        /// The shader argument is ignored, while Unity's constructor keeps it as the material's
        /// shader.
        /// </summary>
        public Material(Shader shader) { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public static class RenderSettings
    {
        public static bool fog;
    }

    public struct LayerMask
    {
        /// <summary>The project's one layer, "Model3D": 8; -1 for another name.</summary>
        public static int NameToLayer(string layerName) => layerName == "Model3D" ? 8 : -1;
    }

    public class Canvas : Behaviour
    {
        /// <summary>Nothing to do: layouts are rebuilt where the code asks (LayoutRebuilder, EasyLayout).</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        /// <summary>
        /// Alpha starts at 0 here, whereas Unity's CanvasGroup starts fully opaque at 1.
        /// </summary>
        public float alpha;
        public bool interactable = true;
    }
}
