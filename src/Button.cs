using System;
using UnityEngine;

/// <summary>
/// A menu or on-screen button. The input calls Press when a touch goes down on it and Release when
/// it lifts; a release after a press raises ButtonUp.
/// </summary>
public class Button : MonoBehaviour
{
    public event Action<Button> ButtonUp;

    public bool IsPressed { get; private set; }

    public void Press()
    {
        IsPressed = true;
    }

    public void Release()
    {
        if (!IsPressed)
        {
            return;
        }

        IsPressed = false;
        if (ButtonUp != null)
        {
            ButtonUp(this);
        }
    }
}
