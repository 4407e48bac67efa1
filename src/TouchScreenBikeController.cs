/// <summary>
/// Bike controller driven by the on-screen controls; the gear the player chose is a target value.
/// </summary>
public class TouchScreenBikeController : BikeController
{
    public int targetReverseValue = 0;
    public int targetForwardValue = 1;
    public int targetAutomaticValue = 2;

    /// <summary>
    /// The chosen target: reverse, forward or automatic value.
    /// </summary>
    public int inputTargetGear = 1;

    public bool reverse;
}
