using UnityEngine;

/// <summary>
/// The player's vehicle, whose speed the level elements read.
/// </summary>
public class Vehicle : MonoBehaviour
{
    /// <summary>
    /// Speed of the vehicle's Rigidbody, refreshed every physics step.
    /// </summary>
    public float Velocity { get; set; }

    private Rigidbody body;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (body != null)
        {
            Velocity = body.velocity.magnitude;
        }
    }
}
