using System;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Passes its own trigger messages on to listeners on other objects.
    /// </summary>
    public class TriggerObject : MonoBehaviour
    {
        public event Action<Collider> TriggerEnter;
        public event Action<Collider> TriggerExit;

        private void OnTriggerEnter(Collider other)
        {
            TriggerEnter?.Invoke(other);
        }

        private void OnTriggerExit(Collider other)
        {
            TriggerExit?.Invoke(other);
        }
    }
}
