namespace ParkingGame.Levels
{
    /// <summary>
    /// A level element that stands in the vehicle's way.
    /// </summary>
    public class Obstacle : LevelElement
    {
    }
}
