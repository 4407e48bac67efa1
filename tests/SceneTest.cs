using System.Reflection;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each starts on an empty scene, as the engine would load one.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        EngineHost.Clear();
        typeof(Settings.GameSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Random.InitState(1);
    }

    /// <summary>Runs n frames of the engine.</summary>
    protected static void Frames(int n, float dt = 0.02f)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.RunFrame(dt);
        }
    }

    protected static GameManager NewGameManager()
    {
        return new GameObject("GameManager").AddComponent<GameManager>();
    }

    /// <summary>A collider on the Vehicle layer, as the player's car carries.</summary>
    protected static BoxCollider VehicleCollider(string name = "VehicleCollider")
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("Vehicle");
        return go.AddComponent<BoxCollider>();
    }
}
