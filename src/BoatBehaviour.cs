using UnityEngine;

/// <summary>
/// Boat MonoBehaviour for AI gameobject placed in Unity scene instance.
/// </summary>
public class BoatBehaviour : MonoBehaviour
{
    // public variables
    /// <summary>
    /// The speed.
    /// </summary>
    public float speed;

    /// <summary>
    /// The direction.
    /// </summary>
    public int direction;

    /// <summary>
    /// The wait time.
    /// </summary>
    public float waitTime;

    /// <summary>
    /// Particle effect object reference
    /// </summary>
    public ParticleSystem particle;

    /// <summary>
    /// The movement route.
    /// </summary>
    public Transform[] movementRoute;

    // private variables
    /// <summary>
    /// The index of the current route.
    /// </summary>
    private int currentRouteIndex;

    /// <summary>
    /// The wait timer.
    /// </summary>
    private float waitTimer;

    /// <summary>
    /// The wait.
    /// </summary>
    private bool wait;

    /// <summary>
    /// Setting a Max rotation for the boat so it won't flip over during a turn motion.
    /// </summary>
    public float maxRotationAngle = 45f;

    // public properties
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="BoatBehaviour"/> is waiting.
    /// </summary>
    /// <value>
    /// <c>true</c> if is waiting; otherwise, <c>false</c>.
    /// </value>
    public bool IsWaiting
    {
        get
        {
            return wait;
        }
        set
        {
            // Only a real change acts, so repeated sets neither restart the particles nor reroll
            // the timer.
            if (value != wait)
            {
                wait = value;
                if (wait)
                {
                    if (particle != null)
                    {
                        particle.Stop();
                    }
                    // The boat stays put for a random time between 0 and waitTime seconds, with
                    // its particles stopped.
                    waitTimer = Time.time + UnityEngine.Random.Range(0f, waitTime);
                }
                else
                {
                    if (particle != null)
                    {
                        particle.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        WaitAndSetNewDirection();
    }

    /// <summary>
    /// Fixeds the update.
    /// </summary>
    private void FixedUpdate()
    {
        // An empty route leaves the boat where it is.
        if (movementRoute.Length <= 0)
        {
            return;
        }
        if (!IsWaiting)
        {
            Move();
        }
        if (IsWaiting && waitTimer <= Time.time)
        {
            IsWaiting = false;
        }
    }

    /// <summary>
    /// Move and rotate boat
    /// </summary>
    private void Move()
    {
        Vector3 relativeDirection = transform.InverseTransformPoint(movementRoute[currentRouteIndex].position);
        
        // relativeDirection.normalized.x is the sine of the bearing to the node, so turning is
        // fastest when the node is sideways, and zero on the node itself. Example: a node straight
        // to the right, 45 degrees and a 0.02 s step give a turn of 0.9 degrees.
        float rotateAmount = relativeDirection.normalized.x * maxRotationAngle * Time.fixedDeltaTime;
        
        transform.rotation *= Quaternion.AngleAxis(rotateAmount, transform.up);

        transform.position += transform.forward * speed * Time.fixedDeltaTime;

        // Arrival radius of 3 units.
        if (Vector3.Distance(transform.position, transform.TransformPoint(relativeDirection)) < 3f)
        {
            currentRouteIndex = (direction < 0 ? currentRouteIndex - 1 : currentRouteIndex + 1) % movementRoute.Length;
            // Passing either end of the route (the index wraps to 0 going forward, or drops to
            // -1 going backward) places the boat on a new start node and makes it wait.
            if (currentRouteIndex == (direction < 0 ? -1 : 0))
            {
                WaitAndSetNewDirection();
            }
        }
    }

    /// <summary>
    /// Waits the and sets the new direction.
    /// </summary>
    private void WaitAndSetNewDirection()
    {
        IsWaiting = true;
        // Integer Random.Range excludes the maximum, so direction is -1 (backward from the last
        // node) or 0 (forward from the first).
        direction = UnityEngine.Random.Range(-1, 1);
        currentRouteIndex = (direction < 0 ? movementRoute.Length - 1 : 0);
        InitPositionAndRotation(currentRouteIndex);
    }

    /// <summary>
    /// Inits the position and rotation.
    /// </summary>
    /// <param name="targetIndex">Target index.</param>
    private void InitPositionAndRotation(int targetIndex)
    {
        transform.SetPositionAndRotation(movementRoute[targetIndex].position, movementRoute[targetIndex].rotation);
    }
}
