using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// Holds the level's waypoints in the order they are to be visited and tells listeners when
    /// one becomes visited or unvisited.
    /// </summary>
    public class WaypointManager : MonoBehaviour
    {
        /// <summary>
        /// The waypoints in visiting order, set by the scene.
        /// </summary>
        public List<Waypoint> waypoints = new List<Waypoint>();

        public static WaypointManager Instance { get; private set; }

        /// <summary>
        /// Raised with the waypoint and its new visited state whenever that state changes.
        /// </summary>
        public event Action<Waypoint, bool> WaypointVisited;

        public List<Waypoint> Waypoints
        {
            get { return waypoints; }
        }

        public int Count
        {
            get { return waypoints.Count; }
        }

        /// <summary>
        /// True when no waypoint is left unvisited.
        /// </summary>
        public bool VisitedAll
        {
            get { return ActiveWaypoint == null; }
        }

        /// <summary>
        /// The first waypoint not visited yet, or null when all are visited.
        /// </summary>
        public Waypoint ActiveWaypoint
        {
            get
            {
                for (int i = 0; i < waypoints.Count; i++)
                {
                    if (!waypoints[i].IsVisited)
                    {
                        return waypoints[i];
                    }
                }
                return null;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Raises WaypointVisited; called by a waypoint whose visited state changed.
        /// </summary>
        public void RaiseWaypointVisited(Waypoint waypoint, bool visited)
        {
            if (WaypointVisited != null)
            {
                WaypointVisited(waypoint, visited);
            }
        }
    }
}
