// Stand-in for Unity's 2D physics: box colliders (size from the prefab data, centred on their object) and raycasts
// that hit the collider under the point.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual bool Contains(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 point)
        {
            Vector2 d = point - (Vector2)transform.position;
            return Math.Abs(d.x) <= size.x / 2f && Math.Abs(d.y) <= size.y / 2f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }

    public static class Physics2D
    {
        // The game casts along z, which has no 2D direction: the hit is the first active collider under the origin on the mask's layers.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D
        {
            collider = Array.Find(Object.FindObjectsOfType<Collider2D>(), c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Contains(origin))
        };
    }
}
