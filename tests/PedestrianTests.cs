/*
 * Checks how the pedestrian pool spawns, walks, rewinds and returns pedestrians, in a scene each
 * test builds by hand. Every test calls Manager first, which sets the game manager, player car and
 * route container that Group and Connect then build on, and hands back a running
 * PedestrianManager. The tests advance frames, mostly 0.1 s each, and then check the manager's
 * active list, the inactive pooled children and each pedestrian's route and animator state. xUnit
 * calls Dispose after every test, so each test also fails if the engine host logged any exception
 * while it ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Performance;
using ParkingGame.Traffic_v2;
using ParkingGame.Traffic_v2.Pool;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PedestrianTests : SceneTest, IDisposable
{
    private GameManager game;
    /// <summary>
    /// Set by Manager; Group parents new groups under it, so Manager must run before any Group
    /// call.
    /// </summary>
    private TrafficRouteContainer routes;

    public void Dispose()
    {
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>Game manager, recorder, a device with that many processors, the car at the origin and a PedestrianManager pooling a recorded pedestrian walking at 5.</summary>
    private PedestrianManager Manager(int defaultPool, int processors = 4, params PedestrianPoolSize[] pool)
    {
        // Scene objects are created before the manager, so they already exist when the manager
        // activates at the end.
        game = NewGameManager();
        new GameObject("Recorder").AddComponent<GameStateRecorder>();
        // The processor count decides the device class that picks the pool size, as the
        // PoolSizeFollowsTheDeviceClass theory checks.
        NewDevice(processors);
        new GameObject("Car").AddComponent<Car>();
        routes = new GameObject("Routes").AddComponent<TrafficRouteContainer>();
        GameObject prefab = new GameObject("Pedestrian");
        GameObject body = new GameObject("Body");
        body.transform.SetParent(prefab.transform);
        body.AddComponent<Animator>();
        body.AddComponent<CapsuleCollider>();
        body.AddComponent<MeshRenderer>();
        body.AddComponent<NavMeshAgent>();
        PedestrianBehaviour pedestrian = body.AddComponent<PedestrianBehaviour>();
        // With one fixed speed of 5 m/s the timings in the tests can be worked out, e.g. 25 m from
        // x = 10 to the crossing's end at 35 takes 5 s.
        pedestrian.minMoveSpeed = pedestrian.maxMoveSpeed = 5f;
        // The recorder sits on the prefab root and the pedestrian on its child, the same layout
        // the recording test uses.
        prefab.AddComponent<GameStateRecording.PedestrianStateRecorder>();

        GameObject managerObject = new GameObject("Pedestrians");
        // Unity defers Awake and OnEnable on an inactive object, so the manager cannot read
        // pedestrianData before the pool entry below is added.
        managerObject.SetActive(false);
        PedestrianManager manager = managerObject.AddComponent<PedestrianManager>();
        manager.pedestrianData.Add(new PedestrianPoolData { pedestrianPrefab = prefab, defaultPedestrianPool = defaultPool, pedestrianPool = pool.ToList() });
        // Activation runs the manager's setup with the pool data in place; the pool theory counts
        // the children right after this call.
        managerObject.SetActive(true);
        // The template stays in the scene, so it is deactivated to keep its own
        // PedestrianBehaviour and recorder from running beside the pooled instances.
        prefab.SetActive(false);
        return manager;
    }

    /// <summary>A group of the route container, its points at the given x, z.</summary>
    private TrafficLineGroup Group(PointType type, float z, params float[] xs)
    {
        TrafficLineGroup group = new GameObject("Group").AddComponent<TrafficLineGroup>();
        // The group has no position of its own, so the points' local x and z are also their places
        // in the world.
        group.transform.SetParent(routes.transform);
        group.pointType = type;
        foreach (float x in xs)
        {
            group.points.Add(new TrafficPointData { position = new Vector3(x, 0, z) });
        }
        return group;
    }

    private static void Connect(TrafficLineGroup from, TrafficLineGroup to)
    {
        // Connections are kept in call order; a pedestrian's NextGroup is an index into this list,
        // so the order of Connect calls matters.
        from.NextGroups.Add(new GroupConnection { group = to });
    }

    [Fact]
    public void PedestriansSpawnOnPavementNearTheVehicleAndGoBackToThePoolOutOfSight()
    {
        PedestrianManager manager = Manager(5);
        Group(PointType.Pavement, 0, 0, 10, 20, 30, 40);
        Group(PointType.Road, 5, 0, 10, 20, 30, 40);
        Group(PointType.Pavement, 0, 500, 510, 520, 530);
        Frames(1);

        // The pavement's inner points near the car; nothing on the road or far away.
        Assert.Equal(new[] { 10f, 20f, 30f }, manager.ActivePedestrians.Select(p => p.PedestrianPosition.x).OrderBy(x => x));
        // Five pooled and three spawned leaves two inactive under the manager.
        Assert.Equal(2, manager.GetComponentsInChildren<PedestrianBehaviour>(true).Count(p => !p.gameObject.activeSelf));

        PedestrianBehaviour crashed = manager.ActivePedestrians[0];
        // SendMessage calls the pedestrian's collision handler directly, with no physics contact
        // needed.
        crashed.gameObject.SendMessage("OnCollisionEnter", new Collision());
        crashed.GetComponent<Renderer>().isVisible = true;
        Frames(50, 0.1f);
        // Two seconds rewound in sight: the clock, and the time it was last seen, go back to 3 s.
        GameStateRecorder.Instance.StartRewind();
        Frames(20, 0.1f);
        GameStateRecorder.Instance.StopRewind();
        crashed.GetComponent<Renderer>().isVisible = false;
        Frames(25, 0.1f); // 2.5 s out of sight
        Assert.Contains(crashed, manager.ActivePedestrians);
        // A further second makes 3.5 s out of sight counted from the rewound 3 s; the crashed
        // pedestrian is expected back in the pool, leaving two.
        Frames(10, 0.1f);
        Assert.DoesNotContain(crashed, manager.ActivePedestrians);
        Assert.False(crashed.gameObject.activeSelf);
        Assert.Equal(2, manager.ActivePedestrians.Count);
        // The car drives off: the pedestrian now over 200 m away goes back, the nearer one stays.
        PedestrianBehaviour far = manager.ActivePedestrians.OrderBy(p => p.PedestrianPosition.x).Last();
        // The two remaining pedestrians stand at most 20 m apart, so with the far one 205 m from
        // the car the other is 185 to 195 m away.
        game.Vehicle.transform.position = far.PedestrianPosition - new Vector3(205, 0, 0);
        Frames(2, 0.1f);
        Assert.DoesNotContain(far, manager.ActivePedestrians);
        Assert.Single(manager.ActivePedestrians);

        game.FinishGame();
        // Finishing the game empties the active list at once, without waiting for more frames.
        Assert.Empty(manager.ActivePedestrians);
        Assert.All(manager.GetComponentsInChildren<PedestrianBehaviour>(true), p => Assert.False(p.gameObject.activeSelf));
    }

    [Fact]
    public void PedestriansSpawnInTheRingAroundACarWithItsTrailerBeside()
    {
        PedestrianManager manager = Manager(1);
        Transform trailer = Trailer(0).transform;
        Group(PointType.Pavement, 0, 250, 260, 270);
        Frames(1);
        // From the origin the nearest point is 250 m away, so nothing spawns.
        Assert.Empty(manager.ActivePedestrians);

        // The car, its trailer just behind, drives up to 120 m from the line.
        game.Vehicle.transform.position = new Vector3(140, 0, 0);
        trailer.position = new Vector3(137, 0, 0);
        Frames(5);
        // With the car at x = 140, 260 is the line's only inner point, 120 m away; the pool of one
        // allows a single pedestrian.
        Assert.Equal(260f, Assert.Single(manager.ActivePedestrians).PedestrianPosition.x);
    }

    /// <summary>A pavement line to a lit crossing (West: red until 12 s) and two lines on; one pedestrian in sight at x = 10.</summary>
    private PedestrianBehaviour WalkToCrossing(out TrafficLineGroup crossingGroup, out TrafficLineGroup after, out TrafficLineGroup other)
    {
        // A pool of one puts the single pedestrian on the start line's only inner point, x = 10.
        PedestrianManager manager = Manager(1);
        TrafficLineGroup start = Group(PointType.Pavement, 0, 0, 10, 20);
        crossingGroup = Group(PointType.PavementConnector, 0, 30, 35);
        crossingGroup.crossing = new GameObject("Crossing").AddComponent<TrafficCrossing>();
        crossingGroup.crossing.pavementConnectionType = PavementConnectionType.Lights;
        crossingGroup.incomingSide = CrossroadSide.West;
        // After and other lie on the same points, so only their order in the connection list tells
        // them apart: after is index 0, other is index 1.
        after = Group(PointType.PavementConnector, 0, 40, 50);
        other = Group(PointType.PavementConnector, 0, 40, 50);
        Connect(start, crossingGroup);
        Connect(crossingGroup, after);
        Connect(crossingGroup, other);
        Frames(1);
        PedestrianBehaviour pedestrian = manager.ActivePedestrians[0];
        // Marked visible so the out-of-sight timer never returns it to the pool while the crossing
        // is tested.
        pedestrian.GetComponent<Renderer>().isVisible = true;
        return pedestrian;
    }

    [Fact]
    public void PedestrianWalksItsPointsCrossesOnGreenAndStopsAdvancingWhenCrashed()
    {
        PedestrianBehaviour pedestrian = WalkToCrossing(out TrafficLineGroup crossingGroup, out _, out TrafficLineGroup other);
        Assert.Equal(10f, pedestrian.PedestrianPosition.x);

        Frames(100, 0.1f); // t = 10: waits at the crossing's last point, light red, the last connection chosen
        Assert.Same(crossingGroup, pedestrian.CurrentGroup);
        Assert.InRange(pedestrian.PedestrianPosition.x, 34.2f, 35.8f);
        Assert.Equal(1, pedestrian.NextGroup); // a refused crossing keeps the group chosen
        GameStateRecorder.Instance.StartRewind();
        Frames(10, 0.1f);
        GameStateRecorder.Instance.StopRewind(); // back to t = 9, still waiting with no next point
        Assert.Null(pedestrian.NextPoint);
        Frames(25, 0.1f); // green since 12
        // The pedestrian goes on to other, the group with index 1 it had chosen while waiting at
        // the red light.
        Assert.Same(other, pedestrian.CurrentGroup);
        // Near its 5 m/s walking speed, so it is really walking and not just standing in the
        // group.
        Assert.True(pedestrian.Agent.velocity.magnitude > 4f);

        pedestrian.gameObject.SendMessage("OnCollisionEnter", new Collision());
        TrafficPointData target = pedestrian.NextPoint;
        // Four seconds at 5 m/s is enough to reach the target point chosen before the crash.
        Frames(40, 0.1f);
        // It stops at its target: no further point, no hand-back at the line's end.
        Assert.True(pedestrian.Crashed);
        Assert.Same(target, pedestrian.NextPoint);
        Assert.True((pedestrian.transform.position - target.cachedGlobalPosition).magnitude < 1.1f);
        Assert.True(pedestrian.gameObject.activeSelf);
    }

    [Fact]
    public void ResumingAfterTheFearStateWalksOnTowardTheNextPoint()
    {
        PedestrianBehaviour pedestrian = WalkToCrossing(out _, out _, out _);
        // The pedestrian walks toward +x from x = 10, so this car at the origin lies behind it.
        game.Vehicle.transform.SetPositionAndRotation(new Vector3(0, 0, 0), Quaternion.Euler(0, 90, 0)); // looks along +x
        game.Vehicle.Velocity = 10f;
        Frames(5, 0.1f);

        // The vehicle collider entering the pedestrian's trigger starts the fear reaction: the
        // agent stops and the animator gets Fear.
        pedestrian.gameObject.SendMessage("OnTriggerEnter", VehicleCollider());
        Assert.True(pedestrian.Agent.isStopped);
        Assert.True(pedestrian.Controller.GetBool("Fear"));
        Assert.Equal(-1f, pedestrian.Controller.GetFloat("DangerRelativeY"), 2); // the car is behind
        float stoppedAt = pedestrian.transform.position.x;
        Frames(5, 0.1f);
        Assert.Equal(stoppedAt, pedestrian.transform.position.x);

        // Calls the state machine behaviour's exit handler directly, as the animator would when
        // leaving the fear state; layer 0 and a default state info are enough here.
        ScriptableObject.CreateInstance<ResumeNavmeshAgent>().OnStateExit(pedestrian.Controller, default, 0);
        Assert.False(pedestrian.Agent.isStopped);
        Assert.InRange((pedestrian.Agent.destination - pedestrian.NextPoint.cachedGlobalPosition).magnitude, 0f, 1.1f);
        Frames(5, 0.1f);
        // Half a second at 5 m/s is 2.5 m; the 2.4 bound leaves room for the agent speeding up
        // again.
        Assert.True(pedestrian.transform.position.x > stoppedAt + 2.4f);
    }

    [Theory]
    [InlineData(6, 6)] // High: exact entry
    [InlineData(4, 2)] // Medium: best lower entry
    [InlineData(1, 1)] // VeryLow: none, the default
    public void PoolSizeFollowsTheDeviceClass(int processors, int expected)
    {
        // Low maps to 2 and High to 6; a class with no entry of its own takes the best lower
        // entry, and with none at all the default of 1.
        PedestrianManager manager = Manager(1, processors,
            new PedestrianPoolSize { devicePerformance = DevicePerformanceClass.Low, pedestrianPoolSize = 2 },
            new PedestrianPoolSize { devicePerformance = DevicePerformanceClass.High, pedestrianPoolSize = 6 });
        // Every pooled pedestrian is a child of the manager, so the child count is the pool size.
        Assert.Equal(expected, manager.transform.childCount);
    }

    [Fact]
    public void NoSpawnNextToAnotherPedestrianNorPastMaxPedestriansOnGroup()
    {
        // A pool of 20 is more than both lines can take, so the group cap and the spacing are what
        // limit the spawns.
        PedestrianManager manager = Manager(20);
        // Points 1 m apart, closer than the spawn distance, so only one or two fit on this line.
        TrafficLineGroup dense = Group(PointType.Pavement, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
        TrafficLineGroup sparse = Group(PointType.Pavement, 20, 0, 10, 20, 30, 40, 50, 60, 70);
        Frames(1);

        List<Vector3> positions = manager.ActivePedestrians.Select(p => p.PedestrianPosition).ToList();
        // Points 10 m apart leave the spacing free, so this line fills right up to the per-group
        // cap.
        Assert.Equal(manager.maxPedestriansOnGroup, sparse.ObjectsOnGroup);
        Assert.InRange(dense.ObjectsOnGroup, 1, 2);
        Assert.Equal(manager.maxPedestriansOnGroup + dense.ObjectsOnGroup, positions.Count);
        // Each position has only itself within the spawn distance, so no two pedestrians stand too
        // close.
        Assert.All(positions, p => Assert.Equal(1, positions.Count(q => (q - p).magnitude < manager.spawnDistanceToOthePedestrians)));
    }
}
