using UnityEngine;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// An optional place to drive to. The first Vehicle-layer collider entering visits it and
    /// raises PointsOfInterestManager.PointOfInterestVisited.
    /// </summary>
    public class PointOfInterest : MonoBehaviour
    {
        public bool IsVisited { get; private set; }

        private int vehicleLayer;

        private void Start()
        {
            vehicleLayer = LayerMask.NameToLayer("Vehicle");
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == vehicleLayer && !IsVisited)
            {
                IsVisited = true;
                if (PointsOfInterestManager.Instance != null)
                {
                    PointsOfInterestManager.Instance.RaisePointOfInterestVisited(this);
                }
            }
        }
    }
}
