using System;
using System.Collections.Generic;
using ParkingGame.Levels;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// The groups a car drives in order; a random route only starts in the first one.
    /// </summary>
    [Serializable]
    public class TrafficRoute
    {
        public List<TrafficLineGroup> groups = new List<TrafficLineGroup>();
        public TasksType RouteType;
    }
}
