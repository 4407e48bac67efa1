using UnityEngine;

/// <summary>
/// On-screen gear lever; its states match the touch controllers' target values (0 reverse,
/// 1 forward).
/// </summary>
public class GearStick : MonoBehaviour
{
    public int State { get; private set; } = 1;

    public void IncreaseState()
    {
        State++;
    }

    public void DecreaseState()
    {
        State--;
    }
}
