namespace ParkingGame.Performance
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Works out the device's performance class: from what the device reports of itself when
    /// this wakes, then from the frame rate measured while the game runs.
    /// </summary>
    public class DevicePerformance : MonoBehaviour
    {
        /// <summary>
        /// Seconds of frames averaged before the frame rate decides the class.
        /// </summary>
        private const float MeasureSeconds = 5f;

        /// <summary>
        /// Least processors, memory (MB) and average frame rate of each class, slowest first. Memory
        /// sits a little below the sizes devices are sold with, as they report somewhat less; no
        /// frame rate sits near the common 30 and 60 caps.
        /// </summary>
        private static readonly int[] MinProcessors = { 0, 2, 4, 6, 8 };
        private static readonly int[] MinMemory = { 0, 1800, 2700, 3600, 5400 };
        private static readonly float[] MinFrameRate = { 0f, 20f, 26f, 40f, 50f };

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

        private float measuredSeconds;
        private int measuredFrames;

        private void Awake()
        {
            Instance = this;
            int byProcessors = Array.FindLastIndex(MinProcessors, count => SystemInfo.processorCount >= count);
            int byMemory = Array.FindLastIndex(MinMemory, size => SystemInfo.systemMemorySize >= size);
            SetPerformanceClass((DevicePerformanceClass)Math.Min(byProcessors, byMemory));
        }

        private void Update()
        {
            measuredSeconds += Time.unscaledDeltaTime;
            measuredFrames++;
            if (measuredSeconds >= MeasureSeconds)
            {
                float frameRate = measuredFrames / measuredSeconds;
                SetPerformanceClass((DevicePerformanceClass)Array.FindLastIndex(MinFrameRate, rate => frameRate >= rate));
                measuredSeconds = 0f;
                measuredFrames = 0;
            }
        }

        /// <summary>
        /// True when this device's class is the given one or a slower one.
        /// </summary>
        public bool ClassSlowerEqual(DevicePerformanceClass performanceClass)
        {
            return PerformanceClass <= performanceClass;
        }

        private void SetPerformanceClass(DevicePerformanceClass performanceClass)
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
