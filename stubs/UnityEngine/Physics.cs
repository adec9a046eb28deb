// Stand-in for the Unity engine: plain physics. Bodies fall under gravity, feel drag, move by their
// velocity in fixed steps, turn by their spin and are kept out of solid colliders, whose boxes are
// axis-aligned. Contacts and trigger overlaps send their messages to the scripts on both sides;
// resting contact stays one contact. Raycasts hit solid colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public float drag;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        internal Vector3 force, torque, angularVelocity;

        public void AddForce(Vector3 force) { this.force += force; }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            this.force += force;
            // The torque here is taken about the transform's position, whereas Unity takes it
            // about the body's centre of mass, which need not be at the transform.
            torque += Vector3.Cross(position - transform.position, force);
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body && body) return body;
                return null;
            }
        }

        internal abstract Vector3 Center { get; }
        internal Vector3 Scale { get { Vector3 s = transform.lossyScale; return new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)); } }
        internal abstract bool Raycast(Ray ray, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => transform.TransformPoint(center);
        internal Vector3 Half => Vector3.Scale(Scale, size) / 2;

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 c = Center, h = Half;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { ray.origin.x - c.x, ray.origin.y - c.y, ray.origin.z - c.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z }, e = { h.x, h.y, h.z };
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-8f)
                {
                    if (MathF.Abs(o[i]) > e[i]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            distance = near;
            // A ray that starts inside the box does not hit it.
            return near <= far && near >= 0;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Center => transform.TransformPoint(center);
        internal float Radius { get { Vector3 s = Scale; return radius * MathF.Max(s.x, MathF.Max(s.y, s.z)); } }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 o = ray.origin - Center;
            float b = Vector3.Dot(o, ray.direction), c = o.sqrMagnitude - Radius * Radius, disc = b * b - c;
            distance = -b - MathF.Sqrt(MathF.Max(disc, 0));
            return c > 0 && disc >= 0 && distance >= 0;
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float FixedDeltaTime = 0.02f, ContactOffset = 0.01f, AngularDrag = 0.05f;
        static float accumulator;
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>(), overlaps = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            // Trigger colliders are skipped here, while Unity's raycast hits triggers by default.
            // This stub also has no layers and no maximum distance.
            foreach (Collider c in Colliders().Where(c => !c.isTrigger))
                if (c.Raycast(ray, out float d) && d < hitInfo.distance)
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, distance = d, collider = c };
            return hitInfo.collider != null;
        }

        internal static void Reset()
        {
            accumulator = 0;
            contacts.Clear();
            overlaps.Clear();
        }

        static List<Collider> Colliders() =>
            World.Active().OfType<Collider>().ToList();

        /// <summary>Runs the fixed steps that the scaled time of this frame holds.</summary>
        internal static void Simulate()
        {
            accumulator += Time.deltaTime;
            while (accumulator >= FixedDeltaTime - 1e-6f)
            {
                accumulator -= FixedDeltaTime;
                Step(FixedDeltaTime);
            }
        }

        static Vector3 Free(Vector3 v, RigidbodyConstraints c, int firstFlag) =>
            new Vector3(((int)c & firstFlag) != 0 ? 0 : v.x, ((int)c & firstFlag * 2) != 0 ? 0 : v.y, ((int)c & firstFlag * 4) != 0 ? 0 : v.z);

        static void Step(float dt)
        {
            List<Collider> colliders = Colliders();
            Dictionary<Collider, Rigidbody> bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var touching = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in World.Active().OfType<Rigidbody>().ToList())
            {
                Vector3 force = body.force, torque = body.torque;
                body.force = body.torque = Vector3.zero;
                if (body.isKinematic) continue;
                Vector3 v = body.velocity + force / body.mass * dt + gravity * dt;
                body.velocity = Free(v * MathF.Max(0, 1 - body.drag * dt), body.constraints, 2);
                // Torque is divided by mass in this stub, whereas Unity divides by the inertia
                // tensor, so a given torque produces a different spin.
                Vector3 spin = body.angularVelocity + torque / body.mass * dt;
                body.angularVelocity = Free(spin * MathF.Max(0, 1 - AngularDrag * dt), body.constraints, 16);
                body.transform.position += body.velocity * dt;
                if (body.angularVelocity.sqrMagnitude > 1e-12f)
                    body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity.magnitude * dt * 180 / MathF.PI, body.angularVelocity) * body.transform.rotation;

                foreach (Collider own in colliders.Where(c => !c.isTrigger && bodyOf[c] == body))
                    foreach (Collider other in colliders.Where(c => !c.isTrigger && bodyOf[c] != body))
                    {
                        float depth = Penetration(own, other, out Vector3 normal);
                        if (depth > -ContactOffset) touching.Add((own, other));
                        if (depth <= 0) continue;
                        body.transform.position += normal * depth;
                        float into = Vector3.Dot(body.velocity, normal);
                        // Only the part of the velocity going into the surface is removed, with no
                        // friction and no bounce, whereas Unity's default physics material has
                        // friction.
                        if (into < 0) body.velocity -= normal * into;
                    }
            }

            var overlapping = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodyOf[a], rb = bodyOf[b];
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && Penetration(a, b, out _) > 0)
                        overlapping.Add((a, b));
                }

            HashSet<(Collider, Collider)> lastContacts = contacts, lastOverlaps = overlaps;
            contacts = touching;
            overlaps = overlapping;
            // No OnCollisionStay is sent for a contact that persists, whereas Unity sends it on
            // every physics step while the contact lasts. Triggers do get their Stay message
            // below.
            foreach (var (a, b) in touching.Where(p => !lastContacts.Contains(p)).ToList()) Notify(a, b, "OnCollisionEnter", true);
            foreach (var (a, b) in lastContacts.Where(p => !touching.Contains(p) && Alive(p)).ToList()) Notify(a, b, "OnCollisionExit", true);
            foreach (var (a, b) in overlapping.ToList()) Notify(a, b, lastOverlaps.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", false);
            foreach (var (a, b) in lastOverlaps.Where(p => !overlapping.Contains(p) && Alive(p)).ToList()) Notify(a, b, "OnTriggerExit", false);
        }

        static bool Alive((Collider a, Collider b) p) => World.Live(p.a) && World.Live(p.b);

        // Both sides hear of it: the collider's object, and its body's object where that is another.
        static void Notify(Collider a, Collider b, string message, bool collision)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!Alive((self, other))) return;
                object arg = collision ? new Collision { gameObject = other.gameObject } : other;
                World.SendToObject(self.gameObject, message, arg);
                Rigidbody body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) World.SendToObject(body.gameObject, message, arg);
            }
        }

        /// <summary>How deep a lies in b (negative: the gap between them), and the way out for a.</summary>
        static float Penetration(Collider a, Collider b, out Vector3 normal)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                Vector3 d = sa.Center - sb.Center;
                normal = d.sqrMagnitude > 0 ? d.normalized : Vector3.up;
                return sa.Radius + sb.Radius - d.magnitude;
            }
            if (a is SphereCollider sphere && b is BoxCollider box) return SphereInBox(sphere, box, out normal);
            if (a is BoxCollider boxA && b is SphereCollider sphereB)
            {
                float depth = SphereInBox(sphereB, boxA, out normal);
                normal = -normal;
                return depth;
            }
            var ba = (BoxCollider)a;
            var bb = (BoxCollider)b;
            Vector3 gap = ba.Center - bb.Center, reach = ba.Half + bb.Half;
            return AxisOut(new Vector3(reach.x - MathF.Abs(gap.x), reach.y - MathF.Abs(gap.y), reach.z - MathF.Abs(gap.z)), gap, out normal);
        }

        static float SphereInBox(SphereCollider sphere, BoxCollider box, out Vector3 normal)
        {
            Vector3 c = sphere.Center, bc = box.Center, h = box.Half, rel = c - bc;
            Vector3 closest = new Vector3(Math.Clamp(rel.x, -h.x, h.x), Math.Clamp(rel.y, -h.y, h.y), Math.Clamp(rel.z, -h.z, h.z));
            Vector3 d = rel - closest;
            if (d.sqrMagnitude > 0)
            {
                normal = d.normalized;
                return sphere.Radius - d.magnitude;
            }
            return sphere.Radius + AxisOut(new Vector3(h.x - MathF.Abs(rel.x), h.y - MathF.Abs(rel.y), h.z - MathF.Abs(rel.z)), rel, out normal);
        }

        // The smallest of the overlaps along the axes, and the way out along that axis.
        static float AxisOut(Vector3 overlap, Vector3 gap, out Vector3 normal)
        {
            if (overlap.x <= overlap.y && overlap.x <= overlap.z) { normal = new Vector3(gap.x < 0 ? -1 : 1, 0, 0); return overlap.x; }
            if (overlap.y <= overlap.z) { normal = new Vector3(0, gap.y < 0 ? -1 : 1, 0); return overlap.y; }
            normal = new Vector3(0, 0, gap.z < 0 ? -1 : 1);
            return overlap.z;
        }
    }
}
