// Stand-in for UnityEngine's physics components (Collider, Rigidbody, WheelCollider, Collision ...): kept values, no simulation.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        internal override bool IsEnabledForMessages => m_Enabled;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point;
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
        public float rpm { get; set; }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            Vector3 c = transform.TransformPoint(center);
            Vector3 down = -transform.up;
            if (down.y >= -1e-6f) return false;
            float dist = -c.y / down.y;
            if (dist < 0f || dist > radius + suspensionDistance) return false;
            hit.point = c + down * dist;
            return true;
        }
    }

    // Velocity changes by AddForceAtPosition; nothing integrates the position (no simulation).
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // The linear part only, over the fixed step; the torque of an off-centre force is not simulated.
        public void AddForceAtPosition(Vector3 force, Vector3 position) => velocity += force / mass * Time.fixedDeltaTime;
    }

    // What the physics engine would pass to OnCollisionEnter; the host builds it.
    public class Collision
    {
        public Collision() { }
        public Collider collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
