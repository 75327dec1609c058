// Stand-in for the Unity engine: colliders and ray casts, written from the callers in src/.
// Every collider is an axis-aligned box: its transform's position and scale times its center and
// size. Raycast and Linecast test the enabled colliders of active objects on the layers of the
// mask and report the nearest hit.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        // The box in the object's own space; a collider with no size of its own is a unit box.
        internal virtual Vector3 BoxCenter { get { return Vector3.zero; } }
        internal virtual Vector3 BoxSize { get { return new Vector3(1f, 1f, 1f); } }
    }

    // The collider that the level placeholders carry (one floor box over a sector).
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override Vector3 BoxCenter { get { return center; } }
        internal override Vector3 BoxSize { get { return size; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;

        internal override Vector3 BoxCenter { get { return center; } }
    }

    public struct Ray
    {
        public Vector3 direction;

        internal Ray(Vector3 direction) { this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction.normalized, maxDistance, layerMask, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            return Cast(start, d.normalized, d.magnitude, layerMask, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            RaycastHit hitInfo;
            return Linecast(start, end, out hitInfo, layerMask);
        }

        // The nearest box that the ray enters within maxDistance. A box that holds the origin is
        // not hit (the ray leaves it, it does not enter it).
        static bool Cast(Vector3 origin, Vector3 dir, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (dir == Vector3.zero) return false;
            float best = float.MaxValue;
            foreach (Collider col in Object.FindObjectsOfType<Collider>())
            {
                if (!col.enabled || !col.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Vector3 min, max;
                WorldBox(col, out min, out max);
                float t;
                if (Enter(origin, dir, min, max, out t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo.collider = col;
                    hitInfo.point = origin + dir * t;
                }
            }
            return hitInfo.collider != null;
        }

        static void WorldBox(Collider col, out Vector3 min, out Vector3 max)
        {
            Transform tr = col.transform;
            Vector3 scale = tr.lossyScale;
            Vector3 c = col.BoxCenter, s = col.BoxSize;
            Vector3 center = tr.position + new Vector3(c.x * scale.x, c.y * scale.y, c.z * scale.z);
            Vector3 half = new Vector3(Math.Abs(s.x * scale.x), Math.Abs(s.y * scale.y), Math.Abs(s.z * scale.z)) * 0.5f;
            min = center - half;
            max = center + half;
        }

        // Slab test: the distance along dir at which the ray enters the box.
        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter)
        {
            tEnter = 0f;
            float tNear = float.MinValue, tFar = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tNear) tNear = t1;
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar) return false;
            }
            if (tNear < 0f) return false;
            tEnter = tNear;
            return true;
        }
    }
}
