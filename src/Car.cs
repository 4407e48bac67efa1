using UnityEngine;

/// <summary>
/// A car the player drives.
/// </summary>
public class Car : Vehicle
{
    /// <summary>
    /// Whether the player's input drives the car; off, its controller does nothing.
    /// </summary>
    public bool CanDrive
    {
        get
        {
            CarController controller = GetComponent<CarController>();
            return controller != null && controller.enabled;
        }
        set
        {
            CarController controller = GetComponent<CarController>();
            if (controller != null)
            {
                controller.enabled = value;
            }
        }
    }

    public Drivetrain Drivetrain
    {
        get { return GetComponent<Drivetrain>(); }
    }
}
