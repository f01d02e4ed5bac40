// Stand-in for the Unity engine (UnityEngine): raycasts against box colliders, and a Rigidbody that
// simulates nothing: a thrown body lies flat at once on a random one of its 24 axis-aligned
// orientations and never moves.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    // The unit box under its transform (centre 0, size 1).
    public class BoxCollider : Collider
    {
        // Distance along the ray to where it enters the box, or -1.
        internal float Intersect(Vector3 origin, Vector3 dir, float maxDistance)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = inv * (origin - transform.position), d = inv * dir;
            float near = 0, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float half = Math.Abs(s[i]) / 2;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > half) return -1;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return -1;
            }
            // A ray that starts inside the box is reported as a hit at distance 0 here. Unity's
            // raycasts don't detect a collider that contains the ray's origin.
            return near;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            // Only BoxColliders are tested, so rays pass through every other collider type, which
            // Unity's raycasts would hit.
            foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!c.enabled || c.gameObject.layer == 2) continue;
                float t = c.Intersect(origin, dir, maxDistance);
                if (t < 0 || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t };
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        /// <summary>
        /// Velocity always reads as zero and any value assigned is dropped. In Unity, the body
        /// moves at the velocity set.
        /// </summary>
        public Vector3 velocity { get => Vector3.zero; set { } }

        /// <summary>
        /// The body ignores the force here. Unity applies it to a non-kinematic body.
        /// </summary>
        public void AddForce(Vector3 force) { }

        public void AddTorque(Vector3 torque)
        {
            if (isKinematic) return;
            var up = new Vector3[] { new(0, 0, 0), new(90, 0, 0), new(-90, 0, 0), new(0, 0, 90), new(0, 0, -90), new(180, 0, 0) };
            transform.rotation = Quaternion.Euler(0, 90 * Random.Range(0, 4), 0) * Quaternion.Euler(up[Random.Range(0, 6)]);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
