using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garage
{
    /// <summary>
    /// A vehicle shown in the garage.
    /// </summary>
    [Serializable]
    public class GarageVehicle
    {
        public VehicleType vehicleType;
    }

    /// <summary>
    /// The garage's vehicles and the one the player has selected.
    /// </summary>
    public class GarageVehiclesList : MonoBehaviour
    {
        public static GarageVehiclesList Instance { get; private set; }

        public List<GarageVehicle> vehicles = new List<GarageVehicle>();

        /// <summary>
        /// Index in vehicles of the selected vehicle.
        /// </summary>
        public int currentIndex;

        public GarageVehicle CurrentGarageVehicle
        {
            get
            {
                return vehicles[currentIndex];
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
    }
}
