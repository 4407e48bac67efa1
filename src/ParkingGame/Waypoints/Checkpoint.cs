namespace ParkingGame.Waypoints
{
    /// <summary>
    /// A waypoint of the checkpoint kind, base of checkpoints with their own behaviour.
    /// </summary>
    public class Checkpoint : Waypoint
    {
    }
}
