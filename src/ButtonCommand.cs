using UnityEngine;

/// <summary>
/// Base of the commands a Button runs: HandlePressed is called each time the Button on the same
/// object is released after a press.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonCommand : MonoBehaviour
{
    private Button commandButton;

    protected virtual void Awake()
    {
        commandButton = GetComponent<Button>();
        commandButton.ButtonUp += HandlePressed;
    }

    protected virtual void OnDestroy()
    {
        if (commandButton != null)
        {
            commandButton.ButtonUp -= HandlePressed;
        }
    }

    protected virtual void HandlePressed(Button button)
    {
    }
}
