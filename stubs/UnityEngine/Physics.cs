// A plain stand-in for Unity's 2D physics: gravity, landing on the top of solid colliders,
// trigger messages and circle queries against boxes. No other contact is resolved.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D { }

    public struct LayerMask
    {
        int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D OverlapCircle(Vector2 point, float radius, LayerMask layerMask) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        // Triggers count too.
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, LayerMask layerMask) =>
            Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Near(c, point, radius)).ToArray();

        static IEnumerable<Collider2D> Colliders() => Engine.Components().OfType<Collider2D>().Where(c => c.enabled);

        static (Vector2 min, Vector2 max) Box(Collider2D collider)
        {
            Vector2 centre = collider.transform.position;
            Vector2 half = ((BoxCollider2D)collider).size * 0.5f;
            return (centre - half, centre + half);
        }

        static bool Near(Collider2D collider, Vector2 point, float radius)
        {
            var (min, max) = Box(collider);
            float dx = point.x - System.Math.Clamp(point.x, min.x, max.x);
            float dy = point.y - System.Math.Clamp(point.y, min.y, max.y);
            return dx * dx + dy * dy <= radius * radius;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            var (aMin, aMax) = Box(a);
            var (bMin, bMax) = Box(b);
            return aMin.x < bMax.x && aMax.x > bMin.x && aMin.y < bMax.y && aMax.y > bMin.y;
        }

        internal static void Clear()
        {
            contacts.Clear();
            touching.Clear();
        }

        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Colliders().ToList();
            var landed = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D body in Engine.Components().OfType<Rigidbody2D>().ToList())
            {
                bool dynamic = body.bodyType == RigidbodyType2D.Dynamic;
                if (dynamic)
                {
                    // Gravity is fixed here at 9.81 downward. Unity reads Physics2D.gravity, which
                    // defaults to the same value but can be changed.
                    body.linearVelocity.y -= body.gravityScale * 9.81f * dt;
                }
                body.transform.position += (Vector3)(body.linearVelocity * dt);

                Collider2D own = body.GetComponent<Collider2D>();
                if (!dynamic || own == null || !own.enabled || own.isTrigger || body.linearVelocity.y > 0)
                {
                    continue;
                }
                // A falling body whose bottom crossed the top of a solid collider stands on it.
                float bottom = Box(own).min.y;
                foreach (Collider2D solid in colliders.Where(c => !c.isTrigger && c.GetComponentInParent<Rigidbody2D>() != body))
                {
                    float top = Box(solid).max.y;
                    if (bottom < top && bottom - body.linearVelocity.y * dt >= top - 0.001f && Overlap(own, solid))
                    {
                        body.transform.position += new Vector3(0, top - bottom, 0);
                        body.linearVelocity.y = 0;
                        landed.Add((own, solid));
                        if (!contacts.Contains((own, solid)))
                        {
                            // Only the landing body gets the message here, with an empty
                            // Collision2D. Unity sends OnCollisionEnter2D to both objects, with
                            // contact details.
                            body.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());
                        }
                        break;
                    }
                }
            }
            contacts = landed;

            // Trigger messages go to both sides, when at least one of them moves with a body.
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (a.GetComponentInParent<Rigidbody2D>() != null || b.GetComponentInParent<Rigidbody2D>() != null) && Overlap(a, b))
                    {
                        // No OnTriggerExit2D is ever sent here: a pair that stops overlapping just
                        // drops out of touching, where Unity sends exit messages to both sides.
                        string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        now.Add((a, b));
                        a.gameObject.SendMessage(message, b);
                        b.gameObject.SendMessage(message, a);
                    }
                }
            }
            touching = now;
        }
    }
}
