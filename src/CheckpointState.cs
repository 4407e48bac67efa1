/*
 * Holds a checkpoint's tracked script-enabled changes and its waypoint change time as rewindable
 * state.
 */
using UnityEngine;

public class CheckpointState : IObjectState {

    public ValueChangeTracker<bool> scriptEnabledChanges;
    public float waypointChangeTime;

    public CheckpointState()
    {
    }

}
