namespace ParkingGame.Levels
{
    /// <summary>
    /// How a traffic car follows its route: any connection, the route's groups, or the route's
    /// groups once its trigger is visited.
    /// </summary>
    public enum TasksType
    {
        RandomRoute,
        FixedRoute,
        TriggeredRoute
    }
}
