// Stand-in for the Unity engine: camera, renderers and a physics world of boxes: colliders, a character controller and rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>
        /// Nothing in these files reads gravity or moves a Rigidbody. Its velocity stays as set,
        /// unlike Unity's simulation.
        /// </summary>
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        // The nearest box the ray enters within the distance, on the layers of the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            foreach (Collider c in Colliders())
            {
                // Character controllers are skipped here. In Unity, rays also hit them.
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c is CharacterController) continue;
                float d = Enter(ray, c.bounds);
                if (d < 0 || d > maxDistance || any && d >= hitInfo.distance) continue;
                any = true;
                hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
            }
            return any;
        }

        // How far along the ray it enters the box, or -1 when it misses or starts inside.
        static float Enter(Ray ray, Bounds b)
        {
            float near = 0, far = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi) return -1;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > 0 && near <= far ? near : -1;
        }

        internal static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject g in Host.Objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is Collider col && col.enabled) yield return col;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
                return null;
            }
        }

        // The world box around a local box turned and scaled with the object.
        internal static Bounds World(Transform t, Bounds local)
        {
            Vector3 e = Vector3.Scale(t.lossyScale, local.extents), ax = t.rotation * new Vector3(e.x, 0, 0),
                ay = t.rotation * new Vector3(0, e.y, 0), az = t.rotation * new Vector3(0, 0, e.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(local.center), ext * 2);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => World(transform, new Bounds(center, size));
    }

    // An upright capsule taken as a box: its transform is its centre.
    public class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f, stepOffset = 0.3f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public override Bounds bounds => new Bounds(transform.position, new Vector3(2 * radius, height, 2 * radius));
        readonly HashSet<Collider> inside = new HashSet<Collider>();

        /// <summary>
        /// Returns nothing, unlike Unity, whose Move returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 from = transform.position, to = from + motion;
            float foot = from.y - height / 2;
            Collider ground = null;
            float top = float.NegativeInfinity;
            var all = new List<Collider>(Physics.Colliders());
            foreach (Collider c in all)
            {
                Bounds b = c.bounds;
                if (c.isTrigger || c == this || b.min.y > from.y + height / 2) continue;
                if (b.max.y > foot + stepOffset && Over(b, to)) { to.x = from.x; to.z = from.z; break; }
            }
            foreach (Collider c in all)
            {
                Bounds b = c.bounds;
                if (!c.isTrigger && c != this && b.max.y <= foot + stepOffset && b.max.y > top && Over(b, to)) { top = b.max.y; ground = c; }
            }
            isGrounded = ground != null && to.y - height / 2 <= top;
            if (isGrounded) to.y = top + height / 2;
            transform.position = to;
            velocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
            // Sent only for the ground, always with an upward normal. Unity sends it for each
            // collider touched during the move, with the contact normal.
            if (isGrounded)
                Send("OnControllerColliderHit", new ControllerColliderHit { collider = ground, normal = Vector3.up, moveDirection = motion.normalized });

            Bounds me = bounds;
            foreach (Collider c in all)
                if (c.isTrigger && Overlap(me, c.bounds) && inside.Add(c)) Send("OnTriggerEnter", c);
            // a trigger destroyed while the controller is inside it sends nothing
            foreach (Collider c in new List<Collider>(inside))
                if (c.destroyed || c.gameObject.destroyed) inside.Remove(c);
                else if (!c.enabled || !c.gameObject.activeInHierarchy || !Overlap(me, c.bounds)) { inside.Remove(c); Send("OnTriggerExit", c); }
        }

        static bool Over(Bounds b, Vector3 p) => p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z;
        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;

        void Send(string message, object value)
        {
            foreach (Component c in gameObject.components.ToArray())
                if (c is MonoBehaviour b && b.live) Host.Call(b, message, new[] { value });
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Collision { }

    public class ControllerColliderHit
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider.gameObject;
        public Vector3 normal { get; set; }
        public Vector3 moveDirection { get; set; }
    }

    public class Renderer : Component
    {
        public Bounds localBounds;
        public Bounds bounds => Collider.World(transform, localBounds);
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.Objects)
                    if (g.tag == "MainCamera" && !g.destroyed && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            float f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3(Screen.width / 2f + l.x * f / z, Screen.height / 2f + l.y * f / z, l.z);
        }
    }
}
