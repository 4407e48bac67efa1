using System;
using System.Collections.Generic;
using ParkingGame.Performance;
using UnityEngine;

namespace ParkingGame.Traffic_v2.Pool
{
    /// <summary>
    /// A pedestrian prefab and how many copies to pool for each device class.
    /// </summary>
    [Serializable]
    public class PedestrianPoolData
    {
        public GameObject pedestrianPrefab;
        public int defaultPedestrianPool;
        public List<PedestrianPoolSize> pedestrianPool = new List<PedestrianPoolSize>();
    }

    [Serializable]
    public class PedestrianPoolSize
    {
        public DevicePerformanceClass devicePerformance;
        public int pedestrianPoolSize;
    }
}
