namespace ParkingGame.Performance
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Holds the device's performance class and tells listeners when it is set.
    /// </summary>
    public class DevicePerformance : MonoBehaviour
    {
        /// <summary>
        /// The last one woken.
        /// </summary>
        public static DevicePerformance Instance { get; private set; }

        /// <summary>
        /// Raised when the class is set the first time.
        /// </summary>
        public event Action PerformanceInitialized;

        /// <summary>
        /// Raised when a later set changes the class.
        /// </summary>
        public event Action PerformanceClassChanged;

        public DevicePerformanceClass PerformanceClass { get; private set; }

        public bool IsInitialized { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// True when this device's class is the given one or a slower one.
        /// </summary>
        public bool ClassSlowerEqual(DevicePerformanceClass performanceClass)
        {
            return PerformanceClass <= performanceClass;
        }

        /// <summary>
        /// Sets the class found for this device.
        /// </summary>
        public void SetPerformanceClass(DevicePerformanceClass performanceClass)
        {
            bool changed = performanceClass != PerformanceClass;
            PerformanceClass = performanceClass;
            if (!IsInitialized)
            {
                IsInitialized = true;
                PerformanceInitialized?.Invoke();
            }
            else if (changed)
            {
                PerformanceClassChanged?.Invoke();
            }
        }
    }
}
