// Stand-in for the vehicle physics asset the game drives its cars and bikes with. Physics is not
// simulated here: these components hold the state the game's scripts read and write, and the
// host (tests, example) sets it as the physics would.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
    /// <summary>Speed of the vehicle.</summary>
    public float velo;
}

public class Drivetrain : MonoBehaviour
{
    public int gear = 2;
    public float rpm;
    public float engineAngularVelo;
    public bool changingGear;
    public int neutral = 1;
    public int firstReverse = 0;
    public bool automatic = true;
    public bool autoReverse = true;
}

public class BikeDrivetrain : Drivetrain
{
}

public class Wheel : MonoBehaviour
{
    public GameObject model;
    public float angularVelocity;
    public float rotation;

    /// <summary>Clears the wheel's skid marks (nothing is drawn here).</summary>
    public void ResetSkidmarks()
    {
    }
}

public class BikeWheel : Wheel
{
    public GameObject fenderModel;
    public GameObject steeringBar;
}

public class Axles : MonoBehaviour
{
    public Wheel[] allWheels = new Wheel[0];
}

public class BikeAxle
{
    public BikeWheel wheel;
}

public class BikeAxles : MonoBehaviour
{
    public BikeAxle frontAxle = new BikeAxle();
    public BikeAxle rearAxle = new BikeAxle();
    public BikeWheel[] allWheels = new BikeWheel[0];
}

public class CarController : MonoBehaviour
{
    public float steering;
}

public class BikeController : MonoBehaviour
{
    public bool brakeKey;
    public float steering;
}

public class BikeDynamics : MonoBehaviour
{
    public GameObject chassis;
    public float horizontalLean;
}

public class SoundController : MonoBehaviour
{
    /// <summary>Stops the engine and skid sounds (no audio plays here).</summary>
    public void ClearAudio()
    {
    }
}

public class BikeSoundController : SoundController
{
}
