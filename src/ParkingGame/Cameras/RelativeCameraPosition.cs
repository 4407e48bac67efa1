namespace ParkingGame.Cameras
{
    /// <summary>
    /// Where the car camera sits around the vehicle. Free is wherever the player moved it.
    /// </summary>
    public enum RelativeCameraPosition
    {
        Back,
        Front,
        Top,
        Free
    }
}
