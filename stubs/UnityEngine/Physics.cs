// Stand-in for the Unity engine: 2D colliders, overlap queries and layers. Not Unity's code; only
// what the game's scripts call, written from their callers. Overlaps are strict, so the touching
// edges of neighbouring tiles do not count.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Collider2D : Behaviour {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Size { get { return Vector2.zero; } }
        Vector2 Min { get { return (Vector2)transform.position + offset - Size / 2; } }
        Vector2 Max { get { return (Vector2)transform.position + offset + Size / 2; } }

        internal bool Contains(Vector2 p) { return p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y; }
        internal bool Overlaps(Collider2D other) {
            return Min.x < other.Max.x && other.Min.x < Max.x && Min.y < other.Max.y && other.Min.y < Max.y;
        }
        internal bool Overlaps(Vector2 centre, float radius) {
            Vector2 nearest = new Vector2(Mathf.Clamp(centre.x, Min.x, Max.x), Mathf.Clamp(centre.y, Min.y, Max.y));
            return (nearest - centre).sqrMagnitude < radius * radius;
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size { get { return size; } }
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return Engine.CollidersAt(point, radius, ~0).ToArray(); }

        /// <summary>The game only casts in place (no direction or distance): the first solid collider in the
        /// circle, else the first trigger.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = ~0) {
            List<Collider2D> hits = Engine.CollidersAt(origin, radius, layerMask).ToList();
            return new RaycastHit2D { collider = hits.FirstOrDefault(c => !c.isTrigger) ?? hits.FirstOrDefault() };
        }
    }

    public struct LayerMask {
        static readonly string[] names = { "Default", null, null, null, null, null, null, null, "Unwalkable" };

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
        public static int GetMask(params string[] layerNames) { return layerNames.Sum(n => 1 << NameToLayer(n)); }
    }
}
