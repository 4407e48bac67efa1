using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DataManagement;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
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
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Runs n frames of the engine.</summary>
    protected static void Frames(int n, float dt = 0.02f)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.RunFrame(dt);
        }
    }

    /// <summary>Writes a level file as the level editor saves it, from the elements' own parameters, and picks that level.</summary>
    protected static void SaveLevel(string levelName, params LevelElement[] elements)
    {
        Dictionary<string, Dictionary<object, object>> level = new Dictionary<string, Dictionary<object, object>>();
        foreach (LevelElement element in elements)
        {
            level[element.gameObject.name] = element.SaveElementParameters();
        }
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels", levelName + ".bytes");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Serializer.Serialize(level));
        Settings.GameSettings.Instance.levelSettings.LevelName = levelName;
    }

    /// <summary>The scene's GameManager, made first as the script execution order puts it; it loads the level at the first frame.</summary>
    protected static GameManager NewGameManager()
    {
        return new GameObject("GameManager").AddComponent<GameManager>();
    }

    /// <summary>DevicePerformance on a device that reports that many processors and ample memory.</summary>
    protected static void NewDevice(int processors)
    {
        SystemInfo.SetReportForTest(processors, 16384);
        new GameObject("Device").AddComponent<ParkingGame.Performance.DevicePerformance>();
    }

    /// <summary>A trailer with n attach points, set up before its Awake as a scene would.</summary>
    protected static BicycleTrailer Trailer(int points)
    {
        GameObject go = new GameObject("Trailer");
        go.SetActive(false);
        BicycleTrailer trailer = go.AddComponent<BicycleTrailer>();
        trailer.attachingPoints = new List<Transform>();
        for (int i = 0; i < points; i++)
        {
            trailer.attachingPoints.Add(new GameObject("Point" + i).transform);
        }
        go.SetActive(true);
        return trailer;
    }

    /// <summary>A collider on the Vehicle layer, as the player's car carries.</summary>
    protected static BoxCollider VehicleCollider(string name = "VehicleCollider")
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("Vehicle");
        return go.AddComponent<BoxCollider>();
    }
}
