/*
 * Runs a start-light countdown. When a vehicle loads, the car is locked and the red lights and
 * frames are shown. When a level loads, a coroutine waits a second, counts down one second per
 * step while switching off one red light each step, then shows green and "GO!" and unlocks the
 * car. A second later it hides the frames and clears the text.
 */
using System.Collections;
using ParkingGame.Gameplay;
using UnityEngine;

public class DelayStart : MonoBehaviour
{
    public int timeToStart = 3;
    public exSpriteFont number;
    public GameObject[] GreenLights;
    public GameObject[] RedLights;
    public GameObject[] LightFrames;

    private Color greenCol = new Color(0, 1, 0);
    private Color redCol = new Color(1, 0, 0);
    private Car car;

    void Awake()
    {
        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        number.text = string.Empty;
    }

    private void HandleLevelLoaded()
    {
        // Stopping by name before starting means a level loaded mid-countdown restarts the
        // sequence instead of running two countdowns at once.
        StopCoroutine("WaitForStart");
        StartCoroutine("WaitForStart");
    }

    private void HandleVehicleLoaded()
    {
        // The countdown unlocks this car, so VehicleLoaded must have fired before WaitForStart
        // reaches its end.
        car = FindObjectOfType(typeof(Car)) as Car;
        car.CanDrive = false;
        foreach (GameObject light in RedLights)
        {
            light.SetActive(true);
        }
        foreach (GameObject light in GreenLights)
        {
            light.SetActive(false);
        }
        foreach (GameObject light in LightFrames)
        {
            light.SetActive(true);
        }    
    }

    private void OnDestroy()
    {
        if (GameManager.Instance)
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }
    }

    IEnumerator WaitForStart()
    {
        number.topColor = redCol;
        number.botColor = redCol;
        yield return new WaitForSeconds(1);
        // With timeToStart 3, the text shows 3, 2, 1 and turns off RedLights[2], [1], [0], so
        // RedLights needs at least timeToStart entries.
        for (int i = timeToStart; i > 0; i--)
        {
            number.text = i.ToString();
            RedLights[i - 1].SetActive(false);
            yield return new WaitForSeconds(1);
        }

        number.topColor = greenCol;
        number.botColor = greenCol;
        number.text = "GO!";
        // GreenLights and LightFrames are indexed directly and need at least three entries each.
        GreenLights[0].SetActive(true);
        GreenLights[1].SetActive(true);
        GreenLights[2].SetActive(true);
        car.CanDrive = true;

        Debug.Log(car.Drivetrain.gear);
        yield return new WaitForSeconds(1);
        LightFrames[0].SetActive(false);
        LightFrames[1].SetActive(false);
        LightFrames[2].SetActive(false);
        number.text = string.Empty;
    }
}
