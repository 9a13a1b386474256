// Stand-in for UnityEngine's 2D physics queries (LayerMask, Collider2D, BoxCollider2D, ContactFilter2D,
// Physics2D): axis-aligned boxes and the two overlap queries that src calls, no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask {value = value};

        internal bool Contains(int layer) => (value & (1 << layer)) != 0;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Unity's Collider2D has no size field, while here every collider carries one, one by one
        /// by default.
        /// </summary>
        internal Vector2 Min => (Vector2) transform.position - new Vector2(size.x / 2, size.y / 2);

        /// <summary>
        /// Bounds here come from the position and size alone. Unity applies the transform's scale
        /// and rotation and the offset to a BoxCollider2D.
        /// </summary>
        internal Vector2 Max => new Vector2(transform.position.x + size.x / 2, transform.position.y + size.y / 2);

        internal bool Overlaps(Vector2 min, Vector2 max)
        {
            return Min.x < max.x && min.x < Max.x && Min.y < max.y && min.y < Max.y;
        }
    }

    /// <summary>An axis-aligned box of its size around its object's position.</summary>
    public class BoxCollider2D : Collider2D
    {
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public static class Physics2D
    {
        internal static IEnumerable<Collider2D> Colliders =>
            Engine.Objects.SelectMany(o => o.components.OfType<Collider2D>()).Where(c => !c.destroyed);

        public static int OverlapCollider(Collider2D collider, ContactFilter2D filter, Collider2D[] results)
        {
            int count = 0;
            foreach (var other in Colliders.Where(c => c != collider && c.Overlaps(collider.Min, collider.Max)))
            {
                if ((filter.useTriggers || !other.isTrigger) && (!filter.useLayerMask || filter.layerMask.Contains(other.gameObject.layer))
                    && count < results.Length)
                {
                    results[count++] = other;
                }
            }
            return count;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders.Where(c => ((LayerMask) layerMask).Contains(c.gameObject.layer)).Where(c =>
            {
                float dx = Math.Clamp(point.x, c.Min.x, c.Max.x) - point.x;
                float dy = Math.Clamp(point.y, c.Min.y, c.Max.y) - point.y;
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();
        }
    }
}
