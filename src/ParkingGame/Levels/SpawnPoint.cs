using System;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Where a traffic car starts: the index of a point in its route's first group.
    /// </summary>
    [Serializable]
    public class SpawnPoint
    {
        public int PointId;
    }
}
