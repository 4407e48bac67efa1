using UnityEngine;

/// <summary>
/// This script can set material intensity on brake param on agent vehicle
/// </summary>
public class BikeBrakeLights : MonoBehaviour
{
    /// <summary>
    /// Agent controller for this bike
    /// </summary>
    [HideInInspector]
    public BikeController bikeController;

    /// <summary>
    /// Brake lights material to set intensity
    /// </summary>
    public Material brakeLights;

    /// <summary>
    /// Current intensity value to set
    /// </summary>
    private float intensityValue;

    /// <summary>
    /// Frame delta
    /// </summary>
    private float lastRealTime;

    /// <summary>
    /// Default start value for intensity
    /// </summary>
    private float startValue = 0.01f;

    /// <summary>
    /// Intensity property name
    /// </summary>
    private readonly string shaderIntensityParam = "_Intensity";

    // Use this for initialization
    void Start()
    {
        // The controller may be assigned by another script before Start, so it is only looked up
        // on this object when still unset.
        if (bikeController == null)
        {
            bikeController = transform.GetComponent<BikeController>();
        }
        if (brakeLights)
        {
            // This writes to the material asset itself, so every renderer sharing it shows the
            // same intensity.
            brakeLights.SetFloat(shaderIntensityParam, startValue);
        }
        lastRealTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        if (brakeLights)
        {
            if (bikeController.brakeKey)
            {
                if (intensityValue < startValue + 1f)
                {
                    // Real time is used so the fade ignores Time.timeScale. Dividing by 0.1 gives
                    // 10 units per second, so a full ramp of 1 takes about 0.1 s. The value can
                    // pass the bound by one frame's step.
                    intensityValue += (Time.realtimeSinceStartup - lastRealTime) / 0.1f;
                    brakeLights.SetFloat(shaderIntensityParam, intensityValue);
                }
            }
            else
            {
                if (intensityValue > startValue)
                {
                    intensityValue -= (Time.realtimeSinceStartup - lastRealTime) / 0.1f;
                    brakeLights.SetFloat(shaderIntensityParam, intensityValue);
                }
            }
        }
        // Updated every frame, even without a material, so each delta covers one frame only.
        lastRealTime = Time.realtimeSinceStartup;
    }
}
