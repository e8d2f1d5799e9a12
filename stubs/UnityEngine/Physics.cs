// A stand-in for the game engine's 2D physics, which these machines lack. It is plain: every
// collider is its axis-aligned box, bodies have a mass of 1 and never rotate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezeRotation = 4 }

    public class PhysicsMaterial2D : Object { }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        public Bounds bounds
        {
            get
            {
                var scale = transform.localScale;
                return new Bounds
                {
                    center = transform.position + (Vector3)(offset * new Vector2(scale.x, scale.y)),
                    extents = size * new Vector2(Mathf.Abs(scale.x), Mathf.Abs(scale.y)) / 2f,
                };
            }
        }
    }

    public class BoxCollider2D : Collider2D { }

    public class CapsuleCollider2D : Collider2D { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyConstraints2D constraints;
        public bool freezeRotation;
        internal Vector2 force;

        // A force acts during the next physics step, an impulse at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force;
            else this.force += force;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct LayerMask
    {
        private static readonly string[] Names = { "Default", "Ground", "Roof", "Climbable", "JumpPad" };
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        /// <summary>
        /// Layer numbers here are positions in the fixed list above, so Ground is 1. In Unity they
        /// come from the project's layer settings, where built-in layers hold the low numbers. Both
        /// give -1 for an unknown name.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
    }

    public static class Physics2D
    {
        private const float Skin = 0.01f;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c =>
            {
                var box = c.bounds;
                var closest = new Vector2(Mathf.Clamp(point.x, box.min.x, box.max.x), Mathf.Clamp(point.y, box.min.y, box.max.y));
                return Vector2.Distance(point, closest) <= radius;
            }).ToArray();

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var area = new Bounds { center = (pointA + pointB) / 2f, extents = new Vector2(Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y)) / 2f };
            return Colliders(layerMask).FirstOrDefault(c => Depth(c.bounds, area) is { x: >= 0, y: >= 0 });
        }

        private static List<Collider2D> Colliders(int layerMask = ~0) =>
            EngineHost.Live<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToList();

        private static Vector2 Depth(Bounds a, Bounds b) => new Vector2(
            Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x), Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y));

        // The unit normal along the shallower axis of the overlap, pointing from b toward a.
        private static Vector2 Normal(Bounds a, Bounds b, Vector2 depth)
        {
            var away = a.center - b.center;
            return depth.x < depth.y ? new Vector2(Mathf.Sign(away.x), 0) : new Vector2(0, Mathf.Sign(away.y));
        }

        // Moves each body by gravity and velocity, pushes it out of the solid colliders that it
        // overlaps along the shallower axis, then reports the pairs that started or stopped touching.
        internal static void Step()
        {
            var colliders = Colliders();
            var velocities = new Dictionary<Rigidbody2D, Vector2>();
            foreach (var body in EngineHost.Live<Rigidbody2D>().ToList())
            {
                velocities[body] = body.velocity;
                body.velocity += (gravity * body.gravityScale + body.force) * Time.fixedDeltaTime;
                body.force = Vector2.zero;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) body.velocity = new Vector2(0, body.velocity.y);
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);

                foreach (var own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
                foreach (var other in colliders.Where(c => c.gameObject != body.gameObject && !c.isTrigger))
                {
                    var depth = Depth(own.bounds, other.bounds);
                    if (depth.x <= 0 || depth.y <= 0) continue;
                    var push = Normal(own.bounds, other.bounds, depth) * depth;
                    body.transform.position += (Vector3)push;
                    if (push.x * body.velocity.x < 0) body.velocity = new Vector2(0, body.velocity.y);
                    if (push.y * body.velocity.y < 0) body.velocity = new Vector2(body.velocity.x, 0);
                }
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                var (a, b) = (colliders[i], colliders[j]);
                if (a.gameObject == b.gameObject || a.GetComponent<Rigidbody2D>() is null && b.GetComponent<Rigidbody2D>() is null) continue;
                var depth = Depth(a.bounds, b.bounds);
                if (depth.x > -Skin && depth.y > -Skin) now.Add((a, b));
            }
            foreach (var (a, b) in now.Except(touching).ToList()) Report(a, b, "Enter", velocities);
            foreach (var (a, b) in touching.Except(now).ToList()) Report(a, b, "Exit", velocities);
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Report(Collider2D a, Collider2D b, string phase, Dictionary<Rigidbody2D, Vector2> velocities)
        {
            if (a.isTrigger || b.isTrigger)
            {
                EngineHost.Send(a.gameObject.components.ToList(), "OnTrigger" + phase + "2D", b);
                EngineHost.Send(b.gameObject.components.ToList(), "OnTrigger" + phase + "2D", a);
                return;
            }
            EngineHost.Send(a.gameObject.components.ToList(), "OnCollision" + phase + "2D", Collision(a, b, velocities));
            EngineHost.Send(b.gameObject.components.ToList(), "OnCollision" + phase + "2D", Collision(b, a, velocities));
        }

        // The contact normal points from the other collider toward the receiver.
        private static Collision2D Collision(Collider2D receiver, Collider2D other, Dictionary<Rigidbody2D, Vector2> velocities)
        {
            Bounds mine = receiver.bounds, theirs = other.bounds;
            var depth = Depth(mine, theirs);
            var normal = Normal(mine, theirs, depth);
            var point = new Vector2(Math.Max(mine.min.x, theirs.min.x) + Math.Max(depth.x, 0) / 2, Math.Max(mine.min.y, theirs.min.y) + Math.Max(depth.y, 0) / 2);
            Vector2 Velocity(Collider2D c) => c.GetComponent<Rigidbody2D>() is { } body && velocities.TryGetValue(body, out var v) ? v : Vector2.zero;
            return new Collision2D
            {
                collider = other,
                relativeVelocity = Velocity(other) - Velocity(receiver),
                contacts = new[] { new ContactPoint2D { point = point, normal = normal } },
            };
        }
    }
}
