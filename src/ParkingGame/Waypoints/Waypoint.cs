using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Levels;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// A place the player's vehicle has to drive through. A Vehicle-layer collider entering visits
    /// it once; walls registered with it are shown or hidden with its visited state.
    /// </summary>
    public class Waypoint : LevelElement
    {
        private bool isVisited;

        private int vehicleLayer;

        /// <summary>
        /// Walls shown while visited, hidden while not.
        /// </summary>
        private List<GameObject> wallsToActivate = new List<GameObject>();

        /// <summary>
        /// Walls hidden while visited, shown while not.
        /// </summary>
        private List<GameObject> wallsToDeactivate = new List<GameObject>();

        /// <summary>
        /// Whether the player's vehicle has visited this waypoint. A change updates the registered
        /// walls and raises WaypointManager.WaypointVisited.
        /// </summary>
        public virtual bool IsVisited
        {
            get
            {
                return isVisited;
            }
            set
            {
                if (isVisited == value)
                {
                    return;
                }
                isVisited = value;
                ApplyWalls();
                if (WaypointManager.Instance != null)
                {
                    WaypointManager.Instance.RaiseWaypointVisited(this, value);
                }
            }
        }

        protected virtual void Start()
        {
            vehicleLayer = LayerMask.NameToLayer("Vehicle");
        }

        private void OnTriggerEnter(Collider other)
        {
            // A vehicle has several Vehicle-layer colliders: only the first one in visits it.
            if (other.gameObject.layer == vehicleLayer && !IsVisited)
            {
                IsVisited = true;
            }
        }

        /// <summary>
        /// Registers a wall that appears once this waypoint is visited; it is hidden until then.
        /// </summary>
        public void registerWallToActivate(GameObject wall)
        {
            if (!wallsToActivate.Contains(wall))
            {
                wallsToActivate.Add(wall);
            }
            wall.SetActive(isVisited);
        }

        /// <summary>
        /// Registers a wall that disappears once this waypoint is visited; it is shown until then.
        /// </summary>
        public void registerWallToDeactivate(GameObject wall)
        {
            if (!wallsToDeactivate.Contains(wall))
            {
                wallsToDeactivate.Add(wall);
            }
            wall.SetActive(!isVisited);
        }

        private void ApplyWalls()
        {
            foreach (GameObject wall in wallsToActivate)
            {
                wall.SetActive(isVisited);
            }
            foreach (GameObject wall in wallsToDeactivate)
            {
                wall.SetActive(!isVisited);
            }
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }
        }

        public override void ResetObjectState()
        {
            base.ResetObjectState();
            IsVisited = false;
        }
    }
}
