// Stand-in for UnityEngine.AI's NavMeshAgent and NavMeshObstacle: the agent walks straight to its destination.
using UnityEngine;

namespace UnityEngine.AI
{
    // No navigation mesh: the path is the straight line to the destination, walked at speed each frame
    // while the agent is enabled and not stopped.
    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;
        Vector3 m_Velocity;

        public float speed { get; set; } = 3.5f;
        public int avoidancePriority { get; set; } = 50;
        public bool isStopped { get; set; }

        public Vector3 destination
        {
            get => m_HasPath ? m_Destination : transform.position;
            set => SetDestination(value);
        }
        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.", this);
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }
        // Straight distance to the destination once one is set, 0 before.
        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;
        public Vector3 velocity
        {
            get => enabled && !isStopped && m_HasPath && gameObject.activeInHierarchy ? m_Velocity : Vector3.zero;
            set => m_Velocity = value;
        }

        internal override void EngineUpdate()
        {
            if (isStopped || !m_HasPath) { m_Velocity = Vector3.zero; return; }
            Vector3 pos = transform.position, to = m_Destination - pos;
            float dist = to.magnitude;
            if (dist <= 1e-4f) { m_Velocity = Vector3.zero; return; }
            Vector3 dir = to / dist;
            // Here speed is reached and the heading faced at once; Unity's agent accelerates and
            // turns at its angular speed.
            m_Velocity = dir * speed;
            float step = speed * Time.deltaTime;
            transform.position = step >= dist ? m_Destination : pos + dir * step;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    /// <summary>
    /// Kept values only: unlike Unity's obstacle, it never blocks or carves agents' paths.
    /// </summary>
    public class NavMeshObstacle : Behaviour
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 1f;
        public bool carving { get; set; }
        public float carvingMoveThreshold { get; set; } = 0.1f;
        public Vector3 velocity { get; set; }
    }
}
