// Engine stand-in: plain replacement of UnityEngine's colliders, RaycastHit and LayerMask, plus the frame loop's
// mouse events (ray from the main camera) and trigger overlaps.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // Built-in layers by their names; other names take the next free user layer, as a project's settings would.
        public static int NameToLayer(string layerName)
        {
            int i = s_Names.IndexOf(layerName);
            if (i < 0 && s_Names.Count < 32 && layerName.Length > 0)
            {
                s_Names.Add(layerName);
                i = s_Names.Count - 1;
            }
            return i;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public abstract Bounds bounds { get; }

        internal bool Live { get { return enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }

        // Distance along the ray to where it enters the collider, if it does.
        internal abstract bool Intersect(Ray ray, out float distance);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!Live || !Intersect(ray, out float d) || d > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 e = size * 0.5f;
                Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
                for (int i = 0; i < 8; ++i)
                {
                    b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                }
                return b;
            }
        }

        // Slab test in the box's own space; the origin must lie outside the box.
        internal override bool Intersect(Ray ray, out float distance)
        {
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            distance = 0f;
            for (int axis = 0; axis < 3; ++axis)
            {
                if (Mathf.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t0 = (min[axis] - o[axis]) / d[axis], t1 = (max[axis] - o[axis]) / d[axis];
                enter = Mathf.Max(enter, Mathf.Min(t0, t1));
                exit = Mathf.Min(exit, Mathf.Max(t0, t1));
            }
            distance = enter;
            return enter <= exit && enter >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        Vector3 WorldCenter { get { return transform.localToWorldMatrix.MultiplyPoint3x4(center); } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); } }

        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius;
            float b = Vector3.Dot(oc, ray.direction);
            float disc = b * b - (oc.sqrMagnitude - r * r);
            distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
            return disc >= 0f && distance >= 0f;
        }

        internal bool Overlaps(SphereCollider other)
        {
            return (WorldCenter - other.WorldCenter).magnitude <= WorldRadius + other.WorldRadius;
        }
    }

    public static class Physics
    {
        // Every hit of enabled colliders on active objects, in no particular order.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Raycast(ray, out RaycastHit h, maxDistance))
                {
                    hits.Add(h);
                }
            }
            return hits.ToArray();
        }
    }

    // The frame loop's collider passes.
    internal static class Colliders
    {
        static GameObject s_Hovered, s_Pressed;

        static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        static void Send(GameObject go, string message, object arg = null)
        {
            if (go)
            {
                Messages.Send(new List<GameObject> { go }, message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // OnTriggerStay to both sides of every overlapping pair in which one collider is a trigger.
        internal static void SendTriggers()
        {
            // Only OnTriggerStay is sent, on every pass, and no Rigidbody is needed. Unity also
            // sends OnTriggerEnter and OnTriggerExit and needs a Rigidbody on one side. Pairs that
            // are not both spheres are tested by their world-axis bounding boxes, which can report
            // overlaps the real shapes do not have.
            List<Collider> all = Live();
            for (int i = 0; i < all.Count; ++i)
            {
                for (int j = i + 1; j < all.Count; ++j)
                {
                    Collider a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && a.m_GameObject != b.m_GameObject && a.Live && b.Live
                        && (a is SphereCollider sa && b is SphereCollider sb ? sa.Overlaps(sb) : a.bounds.Intersects(b.bounds)))
                    {
                        Send(a.m_GameObject, "OnTriggerStay", b);
                        Send(b.m_GameObject, "OnTriggerStay", a);
                    }
                }
            }
        }

        // OnMouseDown/Up/UpAsButton/Drag/Enter/Over/Exit from a ray through the mouse position from the main camera.
        internal static void SendMouseEvents()
        {
            GameObject hit = null;
            Camera cam = Camera.main;
            if (cam != null)
            {
                float best = float.PositiveInfinity;
                foreach (RaycastHit h in Physics.RaycastAll(cam.ScreenPointToRay(Input.mousePosition), cam.farClipPlane))
                {
                    if (h.distance < best)
                    {
                        best = h.distance;
                        hit = h.collider.m_GameObject;
                    }
                }
            }
            if (Input.GetMouseButtonDown(0))
            {
                s_Pressed = hit;
                Send(hit, "OnMouseDown");
            }
            else if (!Input.GetMouseButton(0))
            {
                if (s_Pressed != null)
                {
                    if (s_Pressed == hit)
                    {
                        Send(hit, "OnMouseUpAsButton");
                    }
                    Send(s_Pressed, "OnMouseUp");
                    s_Pressed = null;
                }
            }
            else
            {
                Send(s_Pressed, "OnMouseDrag");
            }
            if (hit != s_Hovered)
            {
                Send(s_Hovered, "OnMouseExit");
                Send(hit, "OnMouseEnter");
            }
            Send(hit, "OnMouseOver");
            s_Hovered = hit;
        }

        internal static void Clear()
        {
            s_Hovered = null;
            s_Pressed = null;
        }
    }
}
