// Plays the engine's part for one small level: builds the scene objects a level scene would
// hold, GameManager first, saves the level file, runs frames (GameManager loads the level at the
// first), moves the car as the physics engine would and sends its trigger messages. All game
// logic is the game's own scripts.
using System;
using System.Collections.Generic;
using System.IO;
using DataManagement;
using Levels;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Seconds per frame, used both for the car's step in Run and for EngineHost.RunFrame, so 50
    /// frames make one simulated second.
    /// </summary>
    private const float FrameTime = 0.02f;

    public static void Main()
    {
        // Run reads GameManager.Instance and GameStateRecorder.Instance on every frame, so these
        // two objects must exist before the first Run call.
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        GameStateRecorder recorder = new GameObject("GameStateRecorder").AddComponent<GameStateRecorder>();
        SteeringOptionsManager steering = new GameObject("SteeringOptions").AddComponent<SteeringOptionsManager>();
        // Passing a component type to the GameObject constructor adds that component, so the
        // steering setup is an object carrying a GearStick.
        steering.currentSteeringSetup = new GameObject("GearStick", typeof(GearStick));

        WaypointManager waypointManager = new GameObject("Waypoints").AddComponent<WaypointManager>();
        // The waypoints lie on the z axis at 20 and 40, ahead of the delivery point at 60, because
        // the car only ever moves forward along z.
        waypointManager.waypoints.Add(NewWaypoint("Waypoint1", new Vector3(0, 0, 20)));
        waypointManager.waypoints.Add(NewWaypoint("Waypoint2", new Vector3(0, 0, 40)));

        GameObject deliveryObject = new GameObject("DeliveryPoint");
        deliveryObject.transform.position = new Vector3(0, 0, 60);
        deliveryObject.AddComponent<BoxCollider>().size = new Vector3(4, 2, 6);
        DeliveryPoint delivery = deliveryObject.AddComponent<DeliveryPoint>();
        // The final DriveTo approaches at 1.5 m/s, below this limit of 2.
        delivery.maxRequiredSpeed = 2f;
        delivery.particle = new GameObject("DeliveryArea", typeof(MeshRenderer)).AddComponent<ParticleWaypointVisual>();
        delivery.particle.transform.SetParent(deliveryObject.transform, false);

        GameObject carObject = new GameObject("Car");
        carObject.layer = LayerMask.NameToLayer("Vehicle");
        carObject.AddComponent<BoxCollider>();
        Rigidbody body = carObject.AddComponent<Rigidbody>();
        carObject.AddComponent<Drivetrain>();
        carObject.AddComponent<TouchScreenCarController>();
        Axles axles = carObject.AddComponent<Axles>();
        axles.allWheels = new Wheel[4];
        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            axles.allWheels[i] = new GameObject("Wheel" + i).AddComponent<Wheel>();
            axles.allWheels[i].transform.SetParent(carObject.transform, false);
            axles.allWheels[i].model = new GameObject("WheelModel" + i);
            axles.allWheels[i].model.transform.SetParent(axles.allWheels[i].transform, false);
        }
        carObject.AddComponent<Car>();
        carObject.AddComponent<UnityCarStateRecorder>();

        // The level editor's part: the elements' parameters saved into the level file.
        SaveLevel("exampleLevel", delivery);
        // This is set after the level file is written and before the first Run call, because
        // frames only start running there.
        Settings.GameSettings.Instance.levelSettings.LevelName = "exampleLevel";

        // Handlers are attached before any frame runs, so the level load and every waypoint visit
        // are printed with the elapsed time.
        waypointManager.WaypointVisited += (waypoint, visited) =>
            Console.WriteLine("{0,6:F2}s  {1} {2}", gameManager.ElapsedTime, waypoint.name, visited ? "visited" : "unvisited");
        gameManager.LevelLoaded += () => Console.WriteLine("level {0} loaded", gameManager.CurrentLevelSettings.LevelName);
        gameManager.GameFinished += () => Console.WriteLine("{0,6:F2}s  level finished at {1:F1} m/s", gameManager.ElapsedTime, gameManager.Vehicle.Velocity);

        // At 10 m/s the car moves 0.2 m per frame, so reaching z = 20 from the origin takes about
        // 100 frames.
        DriveTo(body, waypointManager.waypoints[0].gameObject, 10f);
        // If the game is still playing, one more second carries the car about 10 m further, to
        // roughly z = 30.
        Run(body, 50);
        float before = gameManager.ElapsedTime;
        Vector3 positionBefore = carObject.transform.position;
        // While the recorder is rewinding, Run no longer moves the car, so any change of position
        // during these 50 frames comes from the recorder.
        recorder.StartRewind();
        Run(body, 50);
        recorder.StopRewind();
        Console.WriteLine("{0,6:F2}s  rewound from {1:F2}s: car back from z={2:F1} to z={3:F1}", gameManager.ElapsedTime, before, positionBefore.z, carObject.transform.position.z);

        DriveTo(body, waypointManager.waypoints[1].gameObject, 10f);
        DriveTo(body, deliveryObject, 1.5f);
        // This runs at most 10 more frames and stops early once the game state reaches Finished.
        for (int i = 0; i < 10 && gameManager.GameState != GameState.Finished; i++)
        {
            Run(body, 1);
        }
        Console.WriteLine("game state: {0}", gameManager.GameState);
    }

    private static Waypoint NewWaypoint(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        return go.AddComponent<Waypoint>();
    }

    private static void SaveLevel(string levelName, params LevelElement[] elements)
    {
        // Maps each element's GameObject name to its saved parameters; if two elements share a
        // name, only the last one's parameters are kept.
        Dictionary<string, Dictionary<object, object>> level = new Dictionary<string, Dictionary<object, object>>();
        foreach (LevelElement element in elements)
        {
            level[element.gameObject.name] = element.SaveElementParameters();
        }
        // For levelName exampleLevel this gives Resources/Levels/exampleLevel.bytes under the
        // application's base directory.
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels", levelName + ".bytes");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Serializer.Serialize(level));
    }

    /// <summary>
    /// The physics engine's part: the car moves along z at the given speed until it reaches the
    /// target, whose trigger then gets the car's collider.
    /// </summary>
    private static void DriveTo(Rigidbody body, GameObject target, float speed)
    {
        body.velocity = new Vector3(0, 0, speed);
        // The loop ends on the first frame at or past the target's z, so the car overshoots by
        // less than one frame's step.
        while (body.transform.position.z < target.transform.position.z)
        {
            Run(body, 1);
        }
        // This is sent once per call, after the loop, with the car's collider as the argument
        // OnTriggerEnter receives.
        target.SendMessage("OnTriggerEnter", body.GetComponent<Collider>());
    }

    /// <summary>Runs frames; while the game plays, the car moves with its rigidbody's velocity.</summary>
    private static void Run(Rigidbody body, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // Skipping the move while the recorder rewinds leaves the car's position to the
            // recorder.
            if (GameManager.Instance.GameState == GameState.Playing && GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Rewinding)
            {
                body.transform.position += body.velocity * FrameTime;
            }
            // The position changes before the frame runs, so scripts in that frame already see the
            // car at its new place.
            EngineHost.RunFrame(FrameTime);
        }
    }
}
