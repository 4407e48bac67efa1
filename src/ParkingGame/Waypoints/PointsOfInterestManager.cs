using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// Holds the level's points of interest and tells listeners when one is visited.
    /// </summary>
    public class PointsOfInterestManager : MonoBehaviour
    {
        /// <summary>
        /// The points of interest, set by the scene.
        /// </summary>
        public List<PointOfInterest> points = new List<PointOfInterest>();

        public static PointsOfInterestManager Instance { get; private set; }

        public event Action<PointOfInterest> PointOfInterestVisited;

        /// <summary>
        /// Whether the level has any point of interest.
        /// </summary>
        public bool POIAvalable
        {
            get { return points.Count > 0; }
        }

        public PointOfInterest[] GetAllPoints()
        {
            return points.ToArray();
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
        /// Raises PointOfInterestVisited; called by the point that was visited.
        /// </summary>
        public void RaisePointOfInterestVisited(PointOfInterest point)
        {
            if (PointOfInterestVisited != null)
            {
                PointOfInterestVisited(point);
            }
        }
    }
}
