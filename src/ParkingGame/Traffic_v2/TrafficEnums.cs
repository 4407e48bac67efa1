namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// How a car gets from a group's end to the next group: straight to its first point, or
    /// along the connection's curve.
    /// </summary>
    public enum TransitionPointType
    {
        TransitionPoint,
        Curve
    }

    public enum PointType
    {
        Road,
        Pavement,
        PavementConnector
    }

    /// <summary>
    /// Crossroad sides, numbered so that +1 is the right turn and +2 straight on.
    /// </summary>
    public enum CrossroadSide
    {
        North,
        West,
        South,
        East
    }

    public enum Direction
    {
        None,
        Straight,
        Right,
        Left
    }

    /// <summary>
    /// How pedestrians cross a crossing: Hiden and Simple let them over at once, Lights only on
    /// green.
    /// </summary>
    public enum PavementConnectionType
    {
        Hiden,
        Simple,
        Lights
    }

    public enum TrafficLightsState
    {
        Green,
        Yellow,
        Red
    }
}
