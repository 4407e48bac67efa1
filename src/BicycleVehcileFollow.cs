using UnityEngine;
using ParkingGame.Waypoints;

/// <summary>
/// Script for specifie whether bicycle is attachet to current checkpoint
/// </summary>
public class BicycleVehcileFollow : MonoBehaviour
{
    /// <summary>
    /// Cached transform for bicycle
    /// </summary>
    [HideInInspector]
    public Transform objectTransform;

    /// <summary>
    /// Whether the bicycle is currently attached to the trailer
    /// </summary>
    public bool isAttached;

    /// <summary>
    /// Parent checpoint assigned on Awake if parent is actually checkpoint
    /// </summary>
    private BikeCheckpoint parentCheckpoint;

    /// <summary>
    /// Awake this instance
    /// </summary>
    private void Awake()
    {
        isAttached = false;
        objectTransform = transform;
        // Only a bike placed under a BikeCheckpoint listens for visits, and WaypointManager must
        // exist by then.
        parentCheckpoint = GetComponentInParent<BikeCheckpoint>();
        if (parentCheckpoint != null)
        {
            WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
        }
    }

    private void OnDestroy()
    {
        if (WaypointManager.Instance != null)
        {
            WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
        }
    }

    /// <summary>
    /// Handler of waypoint visited event
    /// </summary>
    /// <param name="wp"></param>
    /// <param name="visited"></param>
    private void HandleWaypointVisited(Waypoint wp, bool visited)
    {
        Debug.LogError(wp.name+" was "+visited);
        // The event fires for every waypoint, and only this bike's own checkpoint matters.
        if (wp == parentCheckpoint)
        {
            if (BicycleTrailer.Instance != null)
            {
                if (visited)
                {
                    // Visiting puts the bike on the next free trailer point.
                    BicycleTrailer.Instance.AttachBicycle(transform);
                    isAttached = true;
                }
                else
                {
                    // Unvisiting puts the bike back under its checkpoint and frees its trailer
                    // point. Its position is left unchanged.
                    BicycleTrailer.Instance.DetachBicycle(objectTransform, parentCheckpoint.transform);
                    isAttached = false;
                }
            }
        }
    }
}
