/*
 * Applies water mode and texture size per device performance class. Start caches the Water
 * component and subscribes to initialization and class-change events. Settings are applied at once
 * if performance is already initialized, and again on either event.
 */
using UnityEngine;
using ParkingGame.Performance;
using UnityStandardAssets.Water;

public class WaterPerfromanceHandler : MonoBehaviour
{
    [System.Serializable]
    public struct WaterPerformanceSettings
    {
        public DevicePerformanceClass performanceClass;
        public Water.WaterMode waterMode;
        public int textureSize;
    }

    public WaterPerformanceSettings[] performanceClassSettings;

    private UnityStandardAssets.Water.Water water;

    void Start ()
    {
        water = GetComponent<Water>();

        DevicePerformance.Instance.PerformanceInitialized += HandleInitializedEvent;
        DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged;

        // This covers initialization that finished before Start subscribed, since that event would
        // never reach HandleInitializedEvent.
        if (DevicePerformance.Instance.IsInitialized)
        {
            ChangeWatterSettings();
        }
    }

    void HandleInitializedEvent ()
    {
        ChangeWatterSettings();
    }

    void HandlePerformanceClassChanged ()
    {
        ChangeWatterSettings();
    }

    void OnDestroy()
    {
        DevicePerformance.Instance.PerformanceInitialized -= HandleInitializedEvent;
        DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
    }

    /// <summary>
    /// The first entry whose class matches the current class wins. With no match, the water keeps
    /// its current settings; without a Water component, nothing changes.
    /// </summary>
    void ChangeWatterSettings ()
    {
        if (water != null)
        {
            for (int i = 0; i < performanceClassSettings.Length ; i++) 
            {
                if (performanceClassSettings [i].performanceClass == DevicePerformance.Instance.PerformanceClass) 
                {
                    water.waterMode = performanceClassSettings [i].waterMode;
                    water.textureSize = performanceClassSettings [i].textureSize;
                    break;
                }
            }
        }
    }
}
