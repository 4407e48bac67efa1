using System.Collections.Generic;
using UnityEngine;
using ParkingGame;
using ParkingGame.Levels;
using ParkingGame.Gameplay;

/// <summary>
/// This script can control animation for birds
/// </summary>
public class BirdsBehaviour : LevelElement
{
    /// <summary>
    /// Detection collider
    /// </summary>
    public SphereCollider triggerCollider;

    /// <summary>
    /// Animator for audio animation
    /// </summary>
    public Animator birdsAnimatorController;

    /// <summary>
    /// Cached game manager
    /// </summary>
    private GameManager gameManagerInstance;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (triggerCollider == null)
        {
            triggerCollider = GetComponent<SphereCollider>();
        }
        // Subscribes only if the GameManager already exists at Awake. Otherwise restarts and level
        // loads never reset the birds.
        if (gameManagerInstance == null && GameManager.Instance != null)
        {
            gameManagerInstance = GameManager.Instance;
            gameManagerInstance.GameRestart += handleGameRestart;
            gameManagerInstance.LevelLoaded += handleLevelLoaded;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes from the same cached instance it subscribed to.
        if (gameManagerInstance != null)
        {
            gameManagerInstance.GameRestart -= handleGameRestart;
            gameManagerInstance.LevelLoaded -= handleLevelLoaded;
        }
    }

    /// <summary>
    /// Handles the game restart
    /// </summary>
	private void handleGameRestart()
    {
        makeReset();
    }

    /// <summary>
    /// Handles the level loaded
    /// </summary>
    private void handleLevelLoaded()
    {
        makeReset();
    }

    /// <summary>
    /// Makes the reset.
    /// </summary>
    private void makeReset()
    {
        // Both restart and level load return the animator to its untriggered state, so the birds
        // can be set off again.
        birdsAnimatorController.SetBool("Triggered", false);
    }

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="collider">Collider.</param>
    void OnTriggerEnter(Collider collider)
    {
        // Any collider on the Vehicle layer triggers on entry. The flag stays set until the next
        // reset.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
        {
            birdsAnimatorController.SetBool("Triggered", true);
        }
    }

    protected override void ElementParametersLoaded()
    {
        base.ElementParametersLoaded();
        if (elementParameters != null)
        {
            // The values are unboxed straight to float, so they must have been stored as floats.
            // Saving below writes all four keys.
            triggerCollider.radius = (float)elementParameters["colliderRadius"];
            triggerCollider.center = new Vector3((float)elementParameters["colliderX"], (float)elementParameters["colliderY"], (float)elementParameters["colliderZ"]);
        }
    }

    protected override void ElementParametersSaving()
    {
        base.ElementParametersSaving();
        if (elementParameters == null)
        {
            // A newly placed element may have no parameters yet.
            elementParameters = new Dictionary<object, object>();
        }
        elementParameters["colliderRadius"] = triggerCollider.radius;
        elementParameters["colliderX"] = triggerCollider.center.x;
        elementParameters["colliderY"] = triggerCollider.center.y;
        elementParameters["colliderZ"] = triggerCollider.center.z;
    }
}
