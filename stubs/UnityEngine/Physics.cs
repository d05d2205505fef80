// A plain stand-in for the Unity engine, written from what src/ calls: axis-aligned box colliders and simple bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationZ = 64 }

    public class PhysicMaterial : Object { }

    public struct Bounds
    {
        public Vector3 center, size;

        internal Vector3 min => center - size * 0.5f;
        internal Vector3 max => center + size * 0.5f;
    }

    /// <summary>An axis-aligned box centred on the object, sized by its world scale.</summary>
    public class Collider : Component
    {
        public bool isTrigger;

        public Bounds bounds => new Bounds { center = transform.position, size = transform.lossyScale };
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force * ((mode == ForceMode.Force ? Time.deltaTime : 1) / mass);
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore)
                ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
            else
                ignoredLayers.Remove((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Engine.Active<Collider>().Where(c => (Closest(c.bounds, position) - position).magnitude <= radius).ToArray();

        /// <summary>The box is taken as axis-aligned; the rotation is not applied.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Engine.Active<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                && Overlap(c.bounds, new Bounds { center = center, size = halfExtents * 2 })).ToArray();

        /// <summary>Gravity and velocity move the bodies, a body coming down onto a static collider stops on top of it, then trigger enters are sent.</summary>
        internal static void Step()
        {
            var colliders = Engine.Active<Collider>();
            foreach (var body in Engine.Active<Rigidbody>())
            {
                if (body.useGravity)
                    body.velocity += Vector3.down * (9.81f * Time.deltaTime);
                if ((body.constraints & RigidbodyConstraints.FreezePosition) != 0)
                    continue;
                body.transform.position += body.velocity * Time.deltaTime;
                var collider = body.GetComponent<Collider>();
                if (collider == null || collider.isTrigger || body.velocity.y > 0)
                    continue;
                // Bodies only land on static colliders from above. Unlike Unity, they pass through
                // walls sideways and through each other.
                foreach (var ground in colliders)
                {
                    Bounds own = collider.bounds, under = ground.bounds;
                    if (!ground.isTrigger && ground.GetComponent<Rigidbody>() == null && !Ignored(collider, ground) && Overlap(own, under) && own.center.y >= under.max.y)
                    {
                        body.transform.position += Vector3.up * (under.max.y - own.min.y);
                        body.velocity = default;
                    }
                }
            }
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders)
                foreach (var b in colliders)
                    if (a != b && (a.isTrigger || b.isTrigger) && !Ignored(a, b) && Overlap(a.bounds, b.bounds) && now.Add((a, b)) && !touching.Contains((a, b)))
                        foreach (var behaviour in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                            Engine.Send(behaviour, "OnTriggerEnter", b);
            touching = now;
        }

        static bool Ignored(Collider a, Collider b) =>
            ignoredLayers.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer)));

        static bool Overlap(Bounds a, Bounds b) =>
            Math.Abs(a.center.x - b.center.x) * 2 < a.size.x + b.size.x && Math.Abs(a.center.y - b.center.y) * 2 < a.size.y + b.size.y
            && Math.Abs(a.center.z - b.center.z) * 2 < a.size.z + b.size.z;

        static Vector3 Closest(Bounds box, Vector3 point) =>
            new Vector3(Mathf.Clamp(point.x, box.min.x, box.max.x), Mathf.Clamp(point.y, box.min.y, box.max.y), Mathf.Clamp(point.z, box.min.z, box.max.z));
    }
}
