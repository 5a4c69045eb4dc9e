// Stand-in for Unity's 2D physics: box colliders (turned and scaled with their transform) and Raycast.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        // Where a ray from origin along a unit direction first meets the box, within distance; a zero direction tests the point.
        internal float? Hit(Vector2 origin, Vector2 direction, float distance)
        {
            Quaternion back = Quaternion.Inverse(transform.rotation);
            Vector3 scale = transform.localScale, o = back * ((Vector3)origin - transform.position), d = back * (Vector3)direction;
            float[] from = { o.x / scale.x - offset.x, o.y / scale.y - offset.y }, along = { d.x / scale.x, d.y / scale.y };
            float[] half = { size.x / 2, size.y / 2 };
            float enter = 0, exit = distance;
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(along[i]) < 1e-6f)
                {
                    if (Math.Abs(from[i]) > half[i]) return null;
                    continue;
                }
                float t1 = (-half[i] - from[i]) / along[i], t2 = (half[i] - from[i]) / along[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit ? enter : null;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // The nearest hit on the layers in the mask.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~0)
        {
            var hits = from c in Engine.Scene().SelectMany(g => g.components).OfType<BoxCollider2D>()
                       where c.enabled && (layerMask & 1 << c.gameObject.layer) != 0
                       let t = c.Hit(origin, direction, distance)
                       where t != null
                       orderby t
                       select new RaycastHit2D { collider = c };
            return hits.FirstOrDefault();
        }
    }
}
