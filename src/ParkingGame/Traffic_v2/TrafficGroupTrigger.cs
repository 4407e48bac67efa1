using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Starts the cars of a triggered route when a vehicle first enters.
    /// </summary>
    public class TrafficGroupTrigger : MonoBehaviour
    {
        /// <summary>
        /// Index of the route in the traffic manager's route container.
        /// </summary>
        public int route;

        public bool wasVisited;

        private void OnTriggerEnter(Collider other)
        {
            if (wasVisited || other.gameObject.layer != LayerMask.NameToLayer("Vehicle"))
            {
                return;
            }
            wasVisited = true;
            if (TrafficManager.Instance != null)
            {
                TrafficManager.Instance.TriggerRoute(route);
            }
        }
    }
}
