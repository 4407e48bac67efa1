/*
 * Checks GameStateRecorder rewinds for cars, bikes, pedestrians, traffic triggers and gear
 * history. Each test calls NewScene for the game manager, the recorder with its buffer length and
 * the steering setup holding the gear stick, adds one recorded object, and drives it with Run,
 * which sets the pose before every 0.02 s frame. Rewind then holds the rewind button for a number
 * of frames, and the asserts compare what came back with the state at the rewound time. Times in
 * the tests follow from 0.02 s frames, so rewinding 0.2 s from 1.5 s lands at 1.3 s.
 */
using System;
using System.Collections.Generic;
using GameStateRecording;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using ParkingGame.Traffic_v2.Pool;
using UnityEngine;
using Xunit;

public class RecordingTests : SceneTest
{
    GameManager game;
    GameStateRecorder recorder;
    /// <summary>
    /// The gear stick under the current steering setup; the car tests expect its State to be
    /// restored along with the gearbox.
    /// </summary>
    GearStick stick;

    /// <summary>The game flow, the recorder and the on-screen steering with its gear stick.</summary>
    void NewScene(float buffer = 10f)
    {
        game = NewGameManager();
        recorder = new GameObject("Recorder").AddComponent<GameStateRecorder>();
        recorder.bufferLengthSeconds = buffer;
        GameObject setup = new GameObject("Steering");
        stick = new GameObject("Stick").AddComponent<GearStick>();
        stick.transform.SetParent(setup.transform);
        // The stick is a child of the setup that the options manager names as current, which links
        // it to the car's gear state.
        new GameObject("Options").AddComponent<SteeringOptionsManager>().currentSteeringSetup = setup;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Takes any component, so a Transform can be passed to hang the new object under it.
    /// </summary>
    static GameObject ChildObject(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    Car NewCar(float interval = 0.1f)
    {
        GameObject go = new GameObject("Car");
        go.AddComponent<Rigidbody>();
        Wheel wheel = Child<Wheel>(go, "Wheel");
        wheel.model = ChildObject(wheel, "Model");
        go.AddComponent<Axles>().allWheels = new[] { wheel };
        go.AddComponent<Drivetrain>();
        go.AddComponent<TouchScreenCarController>();
        go.AddComponent<SoundController>();
        // At 0.02 s frames the default 0.1 s interval means a record every fifth frame, so many
        // rewound times fall between two records.
        go.AddComponent<UnityCarStateRecorder>().recordInterval = interval;
        return go.AddComponent<Car>();
    }

    /// <summary>Runs frames up to the given game time; pose sets what the physics gives at each frame's time.</summary>
    void Run(float until, Action<float> pose = null)
    {
        // The tolerance keeps float drift in ElapsedTime from adding one frame too many, e.g.
        // fifty 0.02 s steps summing to just under 1.
        while (game.ElapsedTime < until - 0.001f)
        {
            // The pose is set for the time the coming frame ends at, so the state recorded at time
            // t is the pose for t.
            pose?.Invoke(game.ElapsedTime + 0.02f);
            Frames(1);
        }
    }

    /// <summary>Presses rewind and keeps it down for the given seconds of game time.</summary>
    void Rewind(float seconds, bool release = true)
    {
        recorder.StartRewind();
        // 0.2 s gives 10 frames; 0.78 s rounds to 39.
        Frames(Mathf.RoundToInt(seconds / 0.02f));
        // Leaving the button down lets a test check state in the middle of a rewind.
        if (release)
        {
            recorder.StopRewind();
        }
    }

    /// <summary>
    /// x = 10 t, so x = 7 means the car is back at 0.7 s.
    /// </summary>
    static void MoveCar(Car car, float t) => car.transform.position = new Vector3(10 * t, 0, 0);

    [Fact]
    public void CarRewindRestoresBodyWheelsEngineGearAndStick()
    {
        NewScene();
        Car car = NewCar();
        Drivetrain drivetrain = car.GetComponent<Drivetrain>();
        TouchScreenCarController controller = car.GetComponent<TouchScreenCarController>();
        Rigidbody body = car.GetComponent<Rigidbody>();
        Wheel wheel = car.GetComponent<Axles>().allWheels[0];
        Frames(1);
        // The first state, in effect until 1 s, is the one expected back after the rewind.
        drivetrain.rpm = 3000;
        body.velocity = new Vector3(10, 0, 0);
        wheel.angularVelocity = 30;
        Action<float> pose = t =>
        {
            MoveCar(car, t);
            // Steering follows the time up to 1 s, so a restored value of 0.7 shows the car is at
            // 0.7 s.
            controller.steering = t < 1f ? t : -1;
            // Between two records the wheel's place is interpolated, its turn is taken from the record: it stays the same around the rewind time.
            wheel.model.transform.localPosition = new Vector3(1, t, 0);
            wheel.model.transform.localRotation = Quaternion.Euler(t < 1f ? 70 : 150, 0, 0);
        };
        Run(1f, pose);
        // From 1 s on the car is in reverse, with both targets at 0 and the stick moved down one
        // step.
        drivetrain.gear = 0;
        controller.inputTargetGear = 0;
        stick.DecreaseState();
        drivetrain.rpm = 1000;
        body.velocity = new Vector3(-5, 0, 0);
        wheel.angularVelocity = -10;
        Run(1.5f, pose);

        // Back in reverse gear, the automatic gearbox stays reversed on every frame.
        Rewind(0.2f, false);
        Assert.True(controller.reverse);
        Frames(1);
        Assert.True(controller.reverse);
        // 1 + 29 more frames make 40 frames, 0.8 s, taking the clock from 1.5 s to 0.7 s.
        Frames(29);
        recorder.StopRewind();

        Assert.Equal(0.7f, game.ElapsedTime, 0.001f);
        Assert.Equal(7f, car.transform.position.x, 0.01f);
        Assert.Equal(0.7f, wheel.model.transform.localPosition.y, 0.01f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(70, 0, 0), wheel.model.transform.localRotation) < 0.1f);
        Assert.Equal(30, wheel.angularVelocity);
        Assert.Equal(10, body.velocity.x);
        Assert.Equal(10, car.Velocity);
        Assert.Equal(3000, drivetrain.rpm);
        Assert.Equal(0.7f, controller.steering, 0.01f);
        // The gear, target and stick values from before 1 s return together, undoing the shift
        // into reverse.
        Assert.Equal(2, drivetrain.gear);
        Assert.Equal(1, controller.inputTargetGear);
        Assert.Equal(1, stick.State);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BikeRewindRestoresChassisFendersSteeringBarAndLean()
    {
        NewScene();
        GameObject go = new GameObject("Bike");
        go.AddComponent<Rigidbody>();
        BikeWheel front = Child<BikeWheel>(go, "Front"), rear = Child<BikeWheel>(go, "Rear");
        foreach (BikeWheel wheel in new[] { front, rear })
        {
            wheel.model = ChildObject(wheel, "Model");
            wheel.fenderModel = ChildObject(wheel, "Fender");
        }
        front.steeringBar = ChildObject(front, "Bar");
        BikeAxles axles = go.AddComponent<BikeAxles>();
        axles.frontAxle.wheel = front;
        axles.rearAxle.wheel = rear;
        axles.allWheels = new[] { front, rear };
        BikeDynamics dynamics = go.AddComponent<BikeDynamics>();
        dynamics.chassis = ChildObject(dynamics, "Chassis");
        // Reverse for the whole run, so the controller is expected to stay reversed on every
        // rewind frame.
        go.AddComponent<BikeDrivetrain>().gear = 0; // reverse
        TouchScreenBikeController controller = go.AddComponent<TouchScreenBikeController>();
        go.AddComponent<BikeSoundController>();
        go.AddComponent<UnityBikeStateRecorder>();
        go.AddComponent<Bike>();
        Frames(1);

        Run(1.5f, t =>
        {
            go.transform.position = new Vector3(10 * t, 0, 0);
            dynamics.chassis.transform.localRotation = Quaternion.Euler(0, 0, 10 * t);
            front.fenderModel.transform.localPosition = new Vector3(0, t, 0);
            front.steeringBar.transform.localRotation = Quaternion.Euler(0, 30 * t, 0);
            dynamics.horizontalLean = t;
        });
        // 39 rewind frames plus the one below make 40, taking 1.5 s back to 0.7 s, where the run
        // set x = 7, a 7 degree chassis roll and a 21 degree bar.
        Rewind(0.78f, false);
        Assert.True(controller.reverse);
        Frames(1);
        Assert.True(controller.reverse);
        recorder.StopRewind();

        Assert.Equal(7f, go.transform.position.x, 0.01f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 7), dynamics.chassis.transform.localRotation) < 0.1f);
        Assert.Equal(0.7f, front.fenderModel.transform.localPosition.y, 0.01f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 21, 0), front.steeringBar.transform.localRotation) < 0.1f);
        Assert.Equal(0.7f, dynamics.horizontalLean, 0.01f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PedestrianRewindRestoresPoseRouteCrashAnimatorAndManagerLists()
    {
        // The pool's prefab: the recorder on the root, the pedestrian on its first child.
        GameObject prefab = new GameObject("Pedestrian");
        GameObject bodyObject = ChildObject(prefab.transform, "Body");
        bodyObject.AddComponent<Animator>();
        bodyObject.AddComponent<SphereCollider>();
        bodyObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
        Child<MeshRenderer>(bodyObject, "Mesh").isVisible = true;
        bodyObject.AddComponent<PedestrianBehaviour>();
        prefab.AddComponent<PedestrianStateRecorder>();
        // The prefab is built before NewScene; the manager created below is what turns it into a
        // pool.
        NewScene();
        new GameObject("Car").AddComponent<Car>();
        TrafficLineGroup group = Child<TrafficLineGroup>(new GameObject("Routes").AddComponent<TrafficRouteContainer>().gameObject, "Pavement");
        group.pointType = PointType.Pavement;
        foreach (float x in new[] { 0f, 5f, 200f, 300f })
        {
            group.points.Add(new TrafficPointData { position = new Vector3(x, 0, 5) });
        }
        GameObject managerObject = new GameObject("Pedestrians");
        managerObject.SetActive(false);
        PedestrianManager manager = managerObject.AddComponent<PedestrianManager>();
        // A null per-device list leaves the default pool of one, and the test expects no exception
        // from it.
        manager.pedestrianData.Add(new PedestrianPoolData { pedestrianPrefab = prefab, defaultPedestrianPool = 1, pedestrianPool = null });
        managerObject.SetActive(true);
        prefab.SetActive(false);

        // The pedestrian is spawned on this first frame, so it can be picked from the active list.
        Frames(1);
        PedestrianBehaviour pedestrian = manager.ActivePedestrians[0];
        Run(0.3f);
        pedestrian.Controller.Play("Walk");
        Run(0.6f);
        float x06 = pedestrian.transform.position.x;
        Run(1f);
        pedestrian.Controller.Play("Fall");
        pedestrian.gameObject.SendMessage("OnCollisionEnter", new Collision());
        Run(1.2f);
        // At 1.2 s the pedestrian is sent back to the pool, which the rewind has to undo.
        manager.DisablePedestrian(pedestrian, true);
        Run(1.5f);
        Assert.True(pedestrian.Crashed);
        Assert.DoesNotContain(pedestrian, manager.ActivePedestrians);

        // 45 frames take 1.5 s back to 0.6 s: after the walk began at 0.3 s, before the crash at 1
        // s and the return to the pool at 1.2 s.
        Rewind(0.9f);

        Assert.True(pedestrian.gameObject.activeSelf);
        Assert.Contains(pedestrian, manager.ActivePedestrians);
        Assert.False(pedestrian.Crashed);
        Assert.Same(group.points[2], pedestrian.CurrentPoint);
        Assert.Same(group.points[3], pedestrian.NextPoint);
        Assert.Equal(x06, pedestrian.transform.position.x, 0.1f);
        Assert.True(pedestrian.Controller.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TrafficTriggerRewindKeepsFirstVisitAndRecordsANewOneAfterRewindingBeforeIt()
    {
        NewScene();
        GameObject go = new GameObject("Trigger");
        TrafficGroupTrigger trigger = go.AddComponent<TrafficGroupTrigger>();
        go.AddComponent<TrafficGroupTriggerStateRecorder>();
        Collider vehicle = VehicleCollider();
        Frames(1);
        Run(0.5f);
        // Visits at 0.5 s and 0.8 s; only the first has to count.
        go.SendMessage("OnTriggerEnter", vehicle);
        Run(0.8f);
        go.SendMessage("OnTriggerEnter", vehicle);
        Run(1f);

        // 15 frames back to 0.7 s: past the first visit, so still visited.
        Rewind(0.3f, false);
        Assert.True(trigger.wasVisited);
        // 15 more frames reach 0.4 s, before the first visit, so the flag clears.
        Frames(15);
        Assert.False(trigger.wasVisited);
        recorder.StopRewind();

        Run(0.6f);
        Assert.False(trigger.wasVisited);
        // A new first visit at 0.6 s; rewinding 0.24 s, 12 frames, from 0.8 s lands at 0.56 s,
        // just before it.
        go.SendMessage("OnTriggerEnter", vehicle);
        Run(0.8f);
        Rewind(0.24f);
        Assert.False(trigger.wasVisited);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WrappedRingFindsTheRightRecordsAndRewindStopsAtTheBufferStart()
    {
        // A 1 s buffer keeps only the last second of records, so a run to 2.5 s has overwritten
        // the ones before 1.5 s.
        NewScene(1f);
        Car car = NewCar();
        Frames(1);
        Run(2.5f, t => MoveCar(car, t));

        // 25 frames from 2.5 s to 2 s, where x = 20.
        Rewind(0.5f, false);
        Assert.Equal(2f, game.ElapsedTime, 0.001f);
        Assert.Equal(20f, car.transform.position.x, 0.01f);
        // 50 more frames would reach 1 s, but the rewind stops at 1.5 s, the oldest record still
        // held.
        Frames(50);
        recorder.StopRewind();
        Assert.Equal(1.5f, game.ElapsedTime, 0.001f);

        // The records before 1.5 s are gone: a later rewind stops there too.
        Run(1.7f, t => MoveCar(car, t));
        // 50 frames would reach 0.7 s, yet the clock stays at 1.5 s with x = 15.
        Rewind(1f);
        Assert.Equal(1.5f, game.ElapsedTime, 0.001f);
        Assert.Equal(15f, car.transform.position.x, 0.01f);
    }

    [Fact]
    public void NeutralDuringAShiftIsNotRecordedAndARewindForgetsTheGearsAfterIt()
    {
        NewScene();
        Car car = NewCar();
        Drivetrain drivetrain = car.GetComponent<Drivetrain>();
        Frames(1);
        Run(0.3f);
        drivetrain.gear = 3;
        Run(0.5f);
        // Neutral at 0.5 s, between gears 3 and 4.
        drivetrain.gear = drivetrain.neutral;
        Run(1f);
        drivetrain.gear = 4;
        Run(1.5f);

        // 40 frames take 1.5 s back to 0.7 s; since neutral is not recorded, the gear from 0.3 s
        // returns.
        Rewind(0.8f);
        Assert.Equal(3, drivetrain.gear);

        // The shift to 4 at 1 s is forgotten: the shift to 5 at 0.7 s holds from then on.
        drivetrain.gear = 5;
        Run(1.3f);
        // 20 frames take 1.3 s back to 0.9 s, inside the span where gear 5 was set.
        Rewind(0.4f);
        Assert.Equal(5, drivetrain.gear);
    }

    [Fact]
    public void AutomaticFlagHistoryOverridesTheManualTarget()
    {
        NewScene();
        Car car = NewCar();
        TouchScreenCarController controller = car.GetComponent<TouchScreenCarController>();
        controller.inputTargetGear = controller.targetAutomaticValue;
        Frames(1);
        Run(0.5f);
        // Automatic until 0.5 s, reverse until 1 s, then automatic again.
        controller.inputTargetGear = controller.targetReverseValue;
        Run(1f);
        controller.inputTargetGear = controller.targetAutomaticValue;
        Run(1.5f);

        List<int> seen = new List<int>();
        // 15 frames take 1.5 s back to 1.2 s, inside the second automatic span.
        Rewind(0.3f, false);
        seen.Add(controller.inputTargetGear);
        // 25 more frames reach 0.7 s, inside the reverse span, so the target and the stick both
        // read 0.
        Frames(25);
        seen.Add(controller.inputTargetGear);
        seen.Add(stick.State);
        // 20 more frames reach 0.3 s, inside the first automatic span: the target is automatic
        // again and the stick is back in its first state.
        Frames(20);
        recorder.StopRewind();
        seen.Add(controller.inputTargetGear);
        seen.Add(stick.State);

        Assert.Equal(new[] { 2, 0, 0, 2, 1 }, seen);
    }
}
