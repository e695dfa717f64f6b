// Stand-in for the Unity engine: box colliders, rigidbodies, raycasts and trigger messages.
// No gravity and no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>
    /// The axis-aligned box around the turned box of this size, at the transform's position plus
    /// its turned center.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Vector3 center;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Quaternion rotation = transform.rotation;
            Vector3 middle = transform.position + rotation * center;
            Vector3 a = rotation * new Vector3(size.x / 2, 0, 0);
            Vector3 b = rotation * new Vector3(0, size.y / 2, 0);
            Vector3 c = rotation * new Vector3(0, 0, size.z / 2);
            var extent = new Vector3(
                Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x),
                Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y),
                Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
            min = middle - extent;
            max = middle + extent;
        }
    }

    public enum ForceMode
    {
        Force
    }

    /// <summary>
    /// A body of mass one that the physics step moves by its velocity.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public bool freezeRotation;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force * Time.deltaTime;
        }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// Hits the nearest box on the mask's layers that the ray does not start inside.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in PlayerLoop.Active<BoxCollider>().Where(box => (layerMask & (1 << box.gameObject.layer)) != 0))
            {
                // A turned box is hit as its axis-aligned bounds, so a ray can strike empty
                // corners that Unity would miss.
                box.Bounds(out Vector3 min, out Vector3 max);
                float near = 0;
                float far = maxDistance;
                if (Slab(origin.x, d.x, min.x, max.x, ref near, ref far)
                    && Slab(origin.y, d.y, min.y, max.y, ref near, ref far)
                    && Slab(origin.z, d.z, min.z, max.z, ref near, ref far)
                    && near > 0 && near < hitInfo.distance)
                {
                    hitInfo.distance = near;
                }
            }

            return hitInfo.distance < float.MaxValue;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-6f)
            {
                return origin >= min && origin <= max;
            }

            float a = (min - origin) / direction;
            float b = (max - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter, OnTriggerStay and OnTriggerExit for each
        /// trigger box and a box of another body.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody body in PlayerLoop.Active<Rigidbody>())
            {
                body.velocity *= Math.Max(0, 1 - body.drag * Time.deltaTime);
                body.transform.position += body.velocity * Time.deltaTime;
            }

            List<BoxCollider> boxes = PlayerLoop.Active<BoxCollider>();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            // Pairs here need no Rigidbody, and a trigger never pairs with another trigger. Unity
            // sends trigger messages only when one of the two has a Rigidbody, and it does send
            // them between two triggers.
            foreach (BoxCollider trigger in boxes.Where(box => box.isTrigger))
            {
                foreach (BoxCollider other in boxes.Where(box => !box.isTrigger && Body(box) != Body(trigger) && Overlap(box, trigger)))
                {
                    now.Add((trigger, other));
                }
            }

            foreach ((BoxCollider trigger, BoxCollider other) in now)
            {
                Notify(trigger, other, touching.Contains((trigger, other)) ? "OnTriggerStay" : "OnTriggerEnter");
            }

            foreach ((BoxCollider trigger, BoxCollider other) in touching.Where(pair => !now.Contains(pair)))
            {
                Notify(trigger, other, "OnTriggerExit");
            }

            touching = now;
        }

        internal static void Clear()
        {
            touching.Clear();
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            a.Bounds(out Vector3 minA, out Vector3 maxA);
            b.Bounds(out Vector3 minB, out Vector3 maxB);
            return minA.x <= maxB.x && minB.x <= maxA.x && minA.y <= maxB.y && minB.y <= maxA.y && minA.z <= maxB.z && minB.z <= maxA.z;
        }

        /// <summary>
        /// The nearest object up the hierarchy with a Rigidbody, else the collider's own object.
        /// </summary>
        static GameObject Body(Collider collider)
        {
            for (Transform t = collider.transform; !(t is null); t = t.parent)
            {
                if (t.GetComponent<Rigidbody>() != null)
                {
                    return t.gameObject;
                }
            }

            return collider.gameObject;
        }

        static void Notify(BoxCollider trigger, BoxCollider other, string message)
        {
            foreach ((Collider self, Collider with) in new[] { (trigger, other), (other, trigger) })
            {
                if (self)
                {
                    PlayerLoop.SendMessage(self.gameObject, message, with);
                    if (Body(self) != self.gameObject)
                    {
                        PlayerLoop.SendMessage(Body(self), message, with);
                    }
                }
            }
        }
    }
}
