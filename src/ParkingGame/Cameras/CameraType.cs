namespace ParkingGame.Cameras
{
    /// <summary>
    /// The player's cameras: Car follows the vehicle from outside, Cabin looks out from inside it.
    /// </summary>
    public enum CameraType
    {
        Car,
        Cabin
    }
}
