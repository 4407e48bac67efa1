// Stand-in for UnityEngine's physics components (Collider, Rigidbody, WheelCollider, Collision ...): kept values, no simulation.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
        public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
        public override string ToString() => "Center: " + center + ", Extents: " + extents;

        // World bounds of a local box under a transform (the box's eight corners, axis-aligned).
        internal static Bounds OfLocalBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        internal override bool IsEnabledForMessages => m_Enabled;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Bounds.OfLocalBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
                size[direction] = Math.Max(height, radius * 2f);
                return Bounds.OfLocalBox(transform, center, size);
            }
        }
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public Vector3 forwardDir;
        public Vector3 sidewaysDir;
        public float force;
    }

    // The ground is the plane y = 0: a wheel touches it when the plane lies within radius +
    // suspensionDistance below the wheel centre, along the wheel's -up.
    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float mass { get; set; } = 20f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float rpm { get; set; }

        public bool isGrounded => GetGroundHit(out _);

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            Vector3 c = transform.TransformPoint(center);
            Vector3 down = -transform.up;
            if (down.y >= -1e-6f) return false;
            float dist = -c.y / down.y;
            if (dist < 0f || dist > radius + suspensionDistance) return false;
            hit.point = c + down * dist;
            hit.normal = Vector3.up;
            hit.forwardDir = transform.forward;
            hit.sidewaysDir = transform.right;
            return true;
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Vector3 c = transform.TransformPoint(center);
            pos = GetGroundHit(out WheelHit hit) ? hit.point + transform.up * radius : c - transform.up * suspensionDistance;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    // Velocity changes by AddForce; nothing integrates the position (no simulation).
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        // The linear part only; the torque of an off-centre force is not simulated.
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force, ForceMode.Force);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
    }

    // What the physics engine would pass to OnCollisionEnter; the host builds it.
    public class Collision
    {
        public Collision() { }
        public Collision(Collider collider, Vector3 relativeVelocity = default)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }
}
