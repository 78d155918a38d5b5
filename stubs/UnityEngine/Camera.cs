// Stand-in for the engine's cameras and physics queries: an orthographic mapping (screen point = world
// x/y scaled, z kept) and hit tests that find colliders whose box contains the point.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit + c.x, (p.y - Screen.height / 2f) / PixelsPerUnit + c.y, p.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 w = ScreenToWorldPoint(p);
            return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward);
        }
        public void Render() { }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector2 point { get; internal set; }
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        protected virtual Vector3 LocalSize => Vector3.one;
        protected virtual Vector3 LocalCenter => Vector3.zero;
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(LocalCenter), new Vector3(Mathf.Abs(LocalSize.x * s.x), Mathf.Abs(LocalSize.y * s.y), Mathf.Abs(LocalSize.z * s.z)));
            }
        }
        internal bool HitsXY(Vector3 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Vector3 LocalSize => size;
        protected override Vector3 LocalCenter => center;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        protected override Vector3 LocalSize => new Vector3(radius * 2, height, radius * 2);
        protected override Vector3 LocalCenter => center;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        protected virtual Vector2 LocalSize => Vector2.one;
        public Bounds bounds
        {
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(LocalSize.x * s.x), Mathf.Abs(LocalSize.y * s.y), 0)); }
        }
        public bool OverlapPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }

    public static class Physics
    {
        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask) =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                  .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled && c.HitsXY(ray.origin))
                  .Select(c => new RaycastHit { collider = c, point = new Vector3(ray.origin.x, ray.origin.y, c.bounds.center.z), distance = Mathf.Abs(c.bounds.center.z - ray.origin.z) })
                  .Where(h => h.distance <= maxDistance).OrderBy(h => h.distance);
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity, -1);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, -1);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = Hits(ray, maxDistance, layerMask).FirstOrDefault();
            return hit.collider != null;
        }
        public static RaycastHit[] RaycastAll(Ray ray) => Hits(ray, float.PositiveInfinity, -1).ToArray();
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = -1)
        {
            Vector3 d = end - start;
            return Raycast(new Ray(start, d), out hit, d.magnitude, layerMask);
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var c = Engine.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                          .SelectMany(g => g.GetComponents<Collider2D>()).FirstOrDefault(x => x.enabled && x.OverlapPoint(origin));
            return new RaycastHit2D { collider = c, point = origin };
        }
    }
}
