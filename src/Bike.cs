/// <summary>
/// A bike the player rides.
/// </summary>
public class Bike : Vehicle
{
}
