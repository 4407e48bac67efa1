namespace ParkingGame.Performance
{
    /// <summary>
    /// Device speed classes, ordered slowest first.
    /// </summary>
    public enum DevicePerformanceClass
    {
        VeryLow,
        Low,
        Medium,
        High,
        VeryHigh
    }
}
