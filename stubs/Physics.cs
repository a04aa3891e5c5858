// Stand-in for the Unity engine, not the engine: plain 2D physics. Boxes are axis-aligned around their
// object's position; a body (mass 1) falls with gravity, moves by its velocity one axis at a time, and
// its solid box is pushed out of other solid boxes, losing its velocity into them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1;
        public float linearVelocityX { get => linearVelocity.x; set => linearVelocity.x = value; }
        public float linearVelocityY { get => linearVelocity.y; set => linearVelocity.y = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            linearVelocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);

        internal float Min(int axis) => transform.position[axis] - size[axis] / 2;
        internal float Max(int axis) => transform.position[axis] + size[axis] / 2;

        // Boxes that only touch do not overlap.
        internal bool Overlaps(BoxCollider2D other) =>
            Min(0) < other.Max(0) - 1e-4f && other.Min(0) < Max(0) - 1e-4f && Min(1) < other.Max(1) - 1e-4f && other.Min(1) < Max(1) - 1e-4f;
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Only the collider is filled in, with no point, distance or normal as Unity's
        /// RaycastHit2D gives.
        /// </summary>
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new(0, -9.81f);
        internal static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Boxes(layerMask).FirstOrDefault(box =>
            {
                var nearest = new Vector2(Math.Clamp(point.x, box.Min(0), box.Max(0)), Math.Clamp(point.y, box.Min(1), box.Max(1)));
                return (nearest - point).magnitude < radius;
            });

        /// <summary>The nearest box that the ray meets within distance; one it starts in is met at once.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction *= 1 / direction.magnitude;
            var hit = new RaycastHit2D();
            foreach (var box in Boxes(layerMask))
            {
                float enter = 0, exit = distance;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (direction[axis] == 0)
                    {
                        if (origin[axis] < box.Min(axis) || origin[axis] > box.Max(axis))
                            exit = -1;
                        continue;
                    }
                    float a = (box.Min(axis) - origin[axis]) / direction[axis], b = (box.Max(axis) - origin[axis]) / direction[axis];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                if (enter <= exit)
                {
                    distance = enter;
                    hit.collider = box;
                }
            }
            return hit;
        }

        static IEnumerable<BoxCollider2D> Boxes(int layerMask) =>
            Object.FindObjectsByType<BoxCollider2D>(FindObjectsSortMode.None).Where(box => (layerMask & 1 << box.gameObject.layer) != 0);

        // The physics step; when a body's box starts or stops overlapping a trigger box, the scripts of
        // both objects get OnTriggerEnter2D or OnTriggerExit2D with the other's collider.
        internal static void Step()
        {
            var boxes = Object.FindObjectsByType<BoxCollider2D>(FindObjectsSortMode.None);
            var bodies = Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None);
            foreach (var body in bodies)
            {
                body.linearVelocity += gravity * (body.gravityScale * Time.fixedDeltaTime);
                var box = body.GetComponent<BoxCollider2D>();
                for (int axis = 0; axis < 2; axis++)
                {
                    var position = body.transform.position;
                    var velocity = body.linearVelocity;
                    position[axis] += velocity[axis] * Time.fixedDeltaTime;
                    body.transform.position = position;
                    if (!box || box.isTrigger)
                        continue;
                    // Solid boxes are only pushed apart here, and neither object gets
                    // OnCollisionEnter2D or OnCollisionExit2D, which Unity sends when a body's
                    // solid collider meets another solid collider.
                    foreach (var solid in boxes.Where(other => !other.isTrigger && other.gameObject != body.gameObject && box.Overlaps(other)))
                    {
                        float middle = (solid.Min(axis) + solid.Max(axis)) / 2;
                        position[axis] = position[axis] < middle ? solid.Min(axis) - box.size[axis] / 2 : solid.Max(axis) + box.size[axis] / 2;
                        body.transform.position = position;
                        velocity[axis] = 0;
                        body.linearVelocity = velocity;
                    }
                }
            }

            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            foreach (var a in bodies.Select(body => body.GetComponent<BoxCollider2D>()).Where(box => box))
                foreach (var b in boxes)
                    if (b.gameObject != a.gameObject && (a.isTrigger || b.isTrigger) && a.Overlaps(b))
                        now.Add(a.id < b.id ? (a, b) : (b, a));
            foreach (var pair in touching.Where(pair => !now.Contains(pair)).ToList())
                Touch(pair, "OnTriggerExit2D");
            foreach (var pair in now.Where(pair => !touching.Contains(pair)).ToList())
                Touch(pair, "OnTriggerEnter2D");
            touching = now;
        }

        static void Touch((BoxCollider2D a, BoxCollider2D b) pair, string message)
        {
            if (!pair.a || !pair.b)
                return;
            pair.a.SendMessage(message, pair.b);
            pair.b.SendMessage(message, pair.a);
        }
    }
}
