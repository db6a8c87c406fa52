// Stand-in for UnityEngine's physics queries: Physics.Raycast tests a ray against the enabled
// colliders of active objects in the layer mask (a BoxCollider by its centre and size, a plain
// Collider as a unit box) and reports the nearest. Rigidbody only keeps what it is given.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        /// <summary>
        /// Sleep and WakeUp do nothing here, while Unity puts the body to sleep or wakes it.
        /// </summary>
        public void Sleep() { }
        public void WakeUp() { }

        /// <summary>
        /// Position and mode are ignored and the force is added straight to linearVelocity. Unity
        /// would also apply torque about the given position, and would scale the change by mass
        /// and, for Force, by the time step.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => linearVelocity += force;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Button", "CardButton", "SlotButton" };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | (1 << i));
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Stubs.Engine.Colliders)
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy)
                    continue;
                if (Hit(c, ray, out float d) && d <= best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return hitInfo.collider is not null;
        }

        static bool Hit(Collider c, Ray ray, out float distance)
        {
            distance = 0;
            Transform t = c.transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = c.Center - c.Size / 2, max = c.Center + c.Size / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i])
                        return false;
                    continue;
                }
                float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
                near = MathF.Max(near, MathF.Min(a, b));
                far = MathF.Min(far, MathF.Max(a, b));
            }
            if (near > far || far < 0)
                return false;
            float s = MathF.Max(near, 0);
            distance = Vector3.Distance(ray.origin, t.TransformPoint(o + d * s));
            return true;
        }
    }
}
