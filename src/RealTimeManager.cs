using UnityEngine;
using ParkingGame.Gameplay;

/// <summary>
/// This script uses current PC time, and depending on it, loads time configuration for ambient sound, skybox ant sun. 
/// </summary>
public class RealTimeManager : MonoBehaviour
{
    /// <summary>
    /// Enviroment settings for day
    /// </summary>
    public TimeProperties Day;

    /// <summary>
    /// Enviroment settings for night
    /// </summary>
    public TimeProperties Night;

    /// <summary>
    /// Enviroment settings for afternoon
    /// </summary>
    public TimeProperties Afternoon;

    /// <summary>
    /// Current time
    /// </summary>
    private float dayTime;

    /// <summary>
    /// Directional light instance
    /// </summary>
    private Light directionalLight;

    // Use this for initialization
    private void Start()
    {
        // Subscribes only if the GameManager exists at Start. Restart goes to the same handler, so
        // the clock is read again.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            GameManager.Instance.GameRestart += HandleLevelLoaded;
        }
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            GameManager.Instance.GameRestart -= HandleLevelLoaded;
        }
    }
    /// <summary>
    /// Handles level loading
    /// </summary>
    public void HandleLevelLoaded()
    {
        // Local hour, 0 to 23. Every hour falls into one branch below: 7–14 day, 15–18 and 3–6
        // afternoon, 0–2 and 19–23 night.
        dayTime = System.DateTime.Now.Hour;
        // Takes the first active Light found, which need not be directional. The light settings
        // are skipped when none exists.
        directionalLight = FindObjectOfType<Light>();

        if (dayTime >= 7 && dayTime < 15)
        {
            SetProperties(Day);
        }
        else if (dayTime >= 15 && dayTime < 19)
        {
            SetProperties(Afternoon);
        }
        else if (dayTime >= 3 && dayTime < 7)
        {
            SetProperties(Afternoon);
        }
        else if ((dayTime >= 0 && dayTime < 3) || (dayTime >= 19 && dayTime < 24))
        {
            SetProperties(Night);
        }
    }

    /// <summary>
    /// Sets the properties.
    /// </summary>
    /// <param name="properties">Properties.</param>
    private void SetProperties(TimeProperties properties)
    {
        // Only the sky color is scaled by colorMultiplier. The equator and ground colors are used
        // as given.
        RenderSettings.ambientSkyColor = properties.grad1 * properties.colorMultiplier;
        RenderSettings.ambientEquatorColor = properties.grad2;
        RenderSettings.ambientGroundColor = properties.grad3;
        RenderSettings.skybox = properties.skybox;
        // Sets exposure on the skybox material asset itself, which every user of that material
        // shares.
        RenderSettings.skybox.SetFloat("_Exposure", properties.skyboxExposure);
        if (directionalLight != null)
        {
            directionalLight.color = properties.lightColor;
            directionalLight.intensity = properties.lightIntenity;
            directionalLight.shadowStrength = properties.lightShadowStrength;
        }
    }
}

/// <summary>
/// This class holds custom properties changer for Unity's default skybox material
/// </summary>
public class TimeProperties : MonoBehaviour
{
    public string timeName;

    /// <summary>
    /// Top color
    /// </summary>
    public Color grad1;

    /// <summary>
    /// Middle color
    /// </summary>
    public Color grad2;

    /// <summary>
    /// Bottom color
    /// </summary>
    public Color grad3;

    public Color fogCol;

    /// <summary>
    /// Color of directional light which act as sun in skybox
    /// </summary>
    public Color lightColor;

    /// <summary>
    /// How strong should be directional light
    /// </summary>
    public float lightIntenity;

    /// <summary>
    /// Specify light shadow strength
    /// </summary>
    [Range(0f, 1f)]
    public float lightShadowStrength;

    /// <summary>
    /// Select which kind of background to load
    /// </summary>
    public Material skybox;

    /// <summary>
    /// Skybox exposure
    /// </summary>
    [Range(0.0f, 8.0f)]
    public float skyboxExposure;
    
    /// <summary>
    /// How bright should skybox colors on top be
    /// </summary>
    public float colorMultiplier = 1f;
}
