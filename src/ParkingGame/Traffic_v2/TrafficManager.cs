using System;
using System.Collections.Generic;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Puts the traffic cars on their routes at their spawn points and sends each back to its
    /// start at the road's end.
    /// </summary>
    public class TrafficManager : MonoBehaviour
    {
        /// <summary>
        /// A car, the index of its route in trafficRoute.routes and where on it the car starts.
        /// </summary>
        [Serializable]
        public class TrafficCar
        {
            public RouteWrapperTraffic_v2 car;
            public int route;
            public SpawnPoint spawnPoint;
        }

        public static TrafficManager Instance { get; private set; }

        public TrafficRouteContainer trafficRoute;

        public List<TrafficCar> cars = new List<TrafficCar>();

        [HideInInspector]
        public List<TrafficLineGroup> trafficGroups = new List<TrafficLineGroup>();

        /// <summary>
        /// Raised with a route's index when its trigger is visited.
        /// </summary>
        public event Action<int> GroupTriggered;

        private void Awake()
        {
            Instance = this;
            trafficRoute.CacheRoutes(trafficGroups);
        }

        private void Start()
        {
            for (int i = 0; i < cars.Count; i++)
            {
                cars[i].car.onPathEnd += HandlePathEnd;
                PlaceCar(cars[i].car, trafficRoute.routes[cars[i].route], cars[i].spawnPoint);
            }
        }

        public void TriggerRoute(int route)
        {
            if (GroupTriggered != null)
            {
                GroupTriggered(route);
            }
        }

        private void PlaceCar(RouteWrapperTraffic_v2 wrapper, TrafficRoute route, SpawnPoint spawnPoint)
        {
            wrapper.currentGroupOnPath = 0;
            wrapper.InitRoute(spawnPoint, route);
            bool triggered = route.RouteType == TasksType.TriggeredRoute;
            if (triggered)
            {
                wrapper.SetTriggeredStartEvent();
            }
            wrapper.GetComponent<TrafficCarBehaviour>().PlaceOnRoute(triggered);
        }

        private void HandlePathEnd(TrafficCarBehaviour car, TrafficRoute route, SpawnPoint spawnPoint)
        {
            RouteWrapperTraffic_v2 wrapper = car.GetComponent<RouteWrapperTraffic_v2>();
            wrapper.OnDisableVehicle();
            PlaceCar(wrapper, route, spawnPoint);
        }
    }
}
