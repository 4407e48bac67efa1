using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// This script will scale obstacle depending on velocity of Vehicle and threshold value.
/// </summary>
public class CarNavmeshObstacleDynamics : MonoBehaviour
{

    private NavMeshObstacle navmeshObstacle;

    /// <summary>
    /// The vehicle to track via attached controller component.
    /// </summary>
    public Vehicle vehicle;


    /// <summary>
    /// Cached value for threshold to and adjusting scale of obstacle;
    /// </summary>
    private float moveThreshold;

    /// <summary>
    /// Cached value for initial size of obstacle;
    /// </summary>
    private Vector3 obstacleSize;


    // Use this for initialization
    private void Start()
    {
        navmeshObstacle = GetComponent<NavMeshObstacle>();
        // The obstacle's carving move threshold is reused as the speed at which the obstacle
        // shrinks to nothing.
        moveThreshold = navmeshObstacle.carvingMoveThreshold;
        obstacleSize = navmeshObstacle.size;
        if (vehicle == null)
        {
            vehicle = GetComponent<Vehicle>();
        }
    }

    private void LateUpdate()
    {
        // Size shrinks linearly with speed. At half the threshold it is half size, and at or above
        // the threshold it is zero.
        navmeshObstacle.size = obstacleSize * (1 - Mathf.Clamp01(vehicle.Velocity / moveThreshold));
    }

}
