// Plain stand-in for the engine's (Unity's) ray casts: a ray against every collider's box in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The direction is kept as given, not normalized.
    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
    }

    public enum QueryTriggerInteraction { Ignore }

    public static class Physics
    {
        // Every collider the ray enters, in no set order, leaving out layers outside the mask and,
        // with Ignore, triggers. A ray starting inside a box does not enter it.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;
                if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                    continue;
                if (Enter(ray, collider, out float t, out Vector3 normal) && t * Vector3.Distance(ray.direction, Vector3.zero) <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.origin + ray.direction * t, normal = normal, collider = collider });
            }
            return hits.ToArray();
        }

        // Slab test: t is where the ray enters the box, in lengths of its direction; normal is the
        // outward normal of the face it enters through.
        static bool Enter(Ray ray, Collider box, out float t, out Vector3 normal)
        {
            float[] o = Xyz(ray.origin), d = Xyz(ray.direction), lo = Xyz(box.min), hi = Xyz(box.max), n = new float[3];
            float exit = float.PositiveInfinity;
            int face = -1;
            t = float.NegativeInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    // Parallel to this pair of faces: a miss unless it runs between them.
                    if (o[i] < lo[i] || o[i] > hi[i])
                        exit = float.NegativeInfinity;
                    continue;
                }
                float near = ((d[i] > 0 ? lo[i] : hi[i]) - o[i]) / d[i], far = ((d[i] > 0 ? hi[i] : lo[i]) - o[i]) / d[i];
                if (near > t)
                {
                    t = near;
                    face = i;
                }
                exit = Math.Min(exit, far);
            }
            if (face >= 0)
                n[face] = d[face] > 0 ? -1 : 1;
            normal = new Vector3(n[0], n[1], n[2]);
            return face >= 0 && t >= 0 && t <= exit;
        }

        static float[] Xyz(Vector3 v) => new[] { v.x, v.y, v.z };
    }
}
