using UnityEngine;

/// <summary>
/// Holds the on-screen steering setup in use (wheel, buttons, gear stick).
/// </summary>
public class SteeringOptionsManager : MonoBehaviour
{
    public static SteeringOptionsManager Instance { get; private set; }

    public GameObject currentSteeringSetup;

    public GameObject CurrentSteeringSetupObject
    {
        get { return currentSteeringSetup; }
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
