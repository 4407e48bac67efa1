/*
 * Drives vehicle, scenery and device-class scripts through simulated frames on objects built in
 * code, then checks the transforms, animator parameters, material values and component settings
 * those scripts leave behind. Each test assembles its own objects with the small helpers at the
 * top, sets an input such as steering, gear, brake key, velocity or device class, and advances
 * time with Frames before it asserts. The boat tests seed the random state so their frame counts
 * give the same result on every run. The water test also destroys its objects in a fixed order to
 * check that nothing throws.
 */
using ParkingGame.Gameplay;
using ParkingGame.Performance;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Water;
using Xunit;

/// <summary>
/// Vehicles, scenery and device class, each started by its own script.
/// </summary>
public class VehiclesSceneryTests : SceneTest
{
    /// <summary>
    /// Creates an empty object under the given parent and places it at a world position, which
    /// defaults to the origin; the position is set after parenting, so it is in world space
    /// whatever the parent's transform is.
    /// </summary>
    private static Transform Child(string name, GameObject parent, Vector3 position = default)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent.transform);
        t.position = position;
        return t;
    }

    /// <summary>
    /// Compares rotations by the angle between them rather than by components, since a quaternion
    /// and its negation are the same rotation and floating error makes exact equality fail.
    /// </summary>
    private static void Near(Quaternion expected, Quaternion actual)
    {
        Assert.True(Quaternion.Angle(expected, actual) < 0.01f, $"expected {expected.eulerAngles}, got {actual.eulerAngles}");
    }

    /// <summary>
    /// Checks that an IK goal is fully weighted in both position and rotation and sits exactly on
    /// the target's world position; the goal's rotation itself is not compared.
    /// </summary>
    private static void AssertPinned(Animator animator, AvatarIKGoal goal, Transform target)
    {
        Assert.Equal(1f, animator.GetIKPositionWeight(goal));
        Assert.Equal(1f, animator.GetIKRotationWeight(goal));
        Assert.Equal(target.position, animator.GetIKPosition(goal));
    }

    [Fact]
    public void CarDriverTurnsTheWheelAndPinsTheHands()
    {
        GameObject car = new GameObject("Car");
        CarController controller = car.AddComponent<CarController>();
        GameObject body = Child("Driver", car).gameObject;
        Animator animator = body.AddComponent<Animator>();
        CarDriver driver = body.AddComponent<CarDriver>();
        driver.maxSteeringAngle = 90f;
        driver.steeringWheel = Child("SteeringWheel", car);
        driver.steeringWheel.localRotation = Quaternion.Euler(20f, 0f, 0f);
        driver.ikLeftHand = Child("Left", car, new Vector3(-0.2f, 1f, 0.4f));
        driver.ikRightHand = Child("Right", car, new Vector3(0.2f, 1f, 0.4f));
        // With maxSteeringAngle 90, a steering input of 0.5 gives 45 degrees; the expected
        // rotation applies it as -45 about z on top of the wheel's own 20 degree tilt, so the tilt
        // must be kept, not overwritten.
        controller.steering = 0.5f;
        Frames(3);
        Near(Quaternion.Euler(20f, 0f, 0f) * Quaternion.Euler(0f, 0f, -45f), driver.steeringWheel.localRotation);
        AssertPinned(animator, AvatarIKGoal.LeftHand, driver.ikLeftHand);
        AssertPinned(animator, AvatarIKGoal.RightHand, driver.ikRightHand);
    }

    /// <summary>
    /// Builds a quad whose controller steers -0.5; the Animator is fetched with GetComponent rather
    /// than added, so adding QuadDriver is expected to supply it.
    /// </summary>
    private static QuadDriver NewQuad(out Drivetrain drivetrain, out Animator animator)
    {
        GameObject quad = new GameObject("Quad");
        quad.AddComponent<CarDynamics>();
        drivetrain = quad.AddComponent<Drivetrain>();
        quad.AddComponent<CarController>().steering = -0.5f;
        GameObject body = Child("Driver", quad).gameObject;
        QuadDriver driver = body.AddComponent<QuadDriver>();
        animator = body.GetComponent<Animator>();
        driver.maxSteerAngle = 30f;
        driver.steeringBar = Child("Bar", quad);
        driver.leftHandTarget = Child("Left", quad, new Vector3(-0.3f, 1f, 0.5f));
        driver.rightHandTarget = Child("Right", quad, new Vector3(0.3f, 1f, 0.5f));
        return driver;
    }

    [Fact]
    public void QuadDriverSteersDrivesAndPinsTheHands()
    {
        QuadDriver driver = NewQuad(out Drivetrain drivetrain, out Animator animator);
        Frames(2);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("IDLE"));
        // Steering -0.5 times maxSteerAngle 30 gives -15 degrees, turned about the bar's vertical
        // axis.
        Near(Quaternion.Euler(0f, -15f, 0f), driver.steeringBar.localRotation);
        Assert.Equal(-0.5f, animator.GetFloat("STEER"));
        Assert.True(animator.GetBool("DRIVE"));
        Assert.False(animator.GetBool("REVERSE"));
        AssertPinned(animator, AvatarIKGoal.LeftHand, driver.leftHandTarget);
        AssertPinned(animator, AvatarIKGoal.RightHand, driver.rightHandTarget);
    }

    [Fact]
    public void QuadDriverReversesInGearZeroAndBelowAndGoesNeutralWhilePaused()
    {
        QuadDriver driver = NewQuad(out Drivetrain drivetrain, out Animator animator);
        // Gear 0 counts as reverse, as do gears below it.
        drivetrain.gear = 0;
        Frames(1);
        Assert.True(animator.GetBool("REVERSE"));
        Assert.False(animator.GetBool("DRIVE"));
        drivetrain.gear = 2;
        Frames(1);
        // With time stopped the driver is expected to show neutral: zero steer and neither drive
        // nor reverse, while the bar keeps the -15 degrees it had while time was running.
        Time.timeScale = 0f;
        Frames(1);
        Assert.Equal(0f, animator.GetFloat("STEER"));
        Assert.False(animator.GetBool("DRIVE"));
        Assert.False(animator.GetBool("REVERSE"));
        Near(Quaternion.Euler(0f, -15f, 0f), driver.steeringBar.localRotation);
    }

    [Fact]
    public void BikeBrakeLightsRiseWhileBrakingAndFallAfterRelease()
    {
        GameObject bike = new GameObject("Bike");
        BikeController controller = bike.AddComponent<BikeController>();
        // The brake light script writes _Intensity on this material, and the test reads it back
        // after each step.
        Material material = new Material(Shader.Find("Standard"));
        bike.AddComponent<BikeBrakeLights>().brakeLights = material;
        Frames(1);
        Assert.Equal(0.01f, material.GetFloat("_Intensity"));
        controller.brakeKey = true;
        // The expected values climb by about 0.2 a frame: 0.6 after three frames of braking, then
        // they hold at 1.2 however long the key stays down.
        Frames(3);
        Assert.Equal(0.6f, material.GetFloat("_Intensity"), 3);
        Frames(10);
        Assert.Equal(1.2f, material.GetFloat("_Intensity"), 3);
        controller.brakeKey = false;
        // After release the value falls at the same rate, from 1.2 to 0.8 in two frames, and
        // settles at 0, not at the 0.01 shown before any braking.
        Frames(2);
        Assert.Equal(0.8f, material.GetFloat("_Intensity"), 3);
        Frames(10);
        Assert.Equal(0f, material.GetFloat("_Intensity"), 3);
    }

    [Fact]
    public void NavmeshObstacleShrinksWithTheVehiclesSpeed()
    {
        GameObject car = new GameObject("Car");
        Rigidbody body = car.AddComponent<Rigidbody>();
        car.AddComponent<Car>();
        NavMeshObstacle obstacle = car.AddComponent<NavMeshObstacle>();
        obstacle.size = new Vector3(2f, 2f, 4f);
        obstacle.carvingMoveThreshold = 10f;
        car.AddComponent<CarNavmeshObstacleDynamics>();
        // Speed 5 (a 3-4-5 velocity) against a carving threshold of 10 halves every axis, and
        // speed 12 removes the obstacle; both cases fit a scale of one minus speed over the
        // threshold, floored at zero.
        body.velocity = new Vector3(3f, 0f, 4f);
        Frames(1);
        Assert.Equal(new Vector3(1f, 1f, 2f), obstacle.size);
        body.velocity = new Vector3(0f, 0f, 12f);
        Frames(1);
        Assert.Equal(Vector3.zero, obstacle.size);
    }

    /// <summary>A boat on a three-node route bending right, waiting up to a second at the ends.</summary>
    private static BoatBehaviour NewBoat(out ParticleSystem particle)
    {
        // Node 1 lies 10 units to the right of the straight line, so a boat leaving node 0 must
        // turn right, which the sailing test reads as a positive yaw.
        Vector3[] route = { Vector3.zero, new Vector3(10f, 0f, 30f), new Vector3(10f, 0f, 60f) };
        GameObject boat = new GameObject("Boat");
        BoatBehaviour behaviour = boat.AddComponent<BoatBehaviour>();
        behaviour.speed = 5f;
        behaviour.waitTime = 1f;
        // The wake particle system is made on a child object and handed to the boat; whether it is
        // playing shows whether the boat is under way.
        behaviour.particle = particle = Child("Wake", boat).gameObject.AddComponent<ParticleSystem>();
        behaviour.movementRoute = new Transform[route.Length];
        for (int i = 0; i < route.Length; i++)
        {
            behaviour.movementRoute[i] = new GameObject("Node" + i).transform;
            behaviour.movementRoute[i].position = route[i];
        }
        // The last node faces back along the route, as a boat starting there sails.
        behaviour.movementRoute[route.Length - 1].rotation = Quaternion.Euler(0f, 180f, 0f);
        return behaviour;
    }

    [Fact]
    public void BoatWaitsAtARouteEndThenSailsTurningTowardTheNextNode()
    {
        // A fixed seed makes the boat's random wait the same on every run, so the frame counts
        // below always fall on the same side of it.
        Random.InitState(3);
        BoatBehaviour boat = NewBoat(out ParticleSystem particle);
        // Console.Error is redirected to a buffer so anything written there during these frames
        // can be checked once the writer is put back.
        System.IO.TextWriter stderr = System.Console.Error;
        System.IO.StringWriter errors = new System.IO.StringWriter();
        System.Console.SetError(errors);
        // After one frame the boat is still waiting at node 0 with its wake stopped.
        Frames(1);
        Assert.True(boat.IsWaiting);
        Assert.False(particle.isPlaying);
        Assert.Equal(Vector3.zero, boat.transform.position);
        // Twenty more frames pass the end of the wait, so the boat is sailing and its wake plays.
        Frames(20);
        Assert.False(boat.IsWaiting);
        Assert.True(particle.isPlaying);
        Frames(100);
        Vector3 p = boat.transform.position;
        // Positive x and z with a yaw above 10 degrees show the boat heading and turning toward
        // node 1, not sailing straight ahead.
        Assert.True(p.z > 5f && p.x > 1f && boat.transform.eulerAngles.y > 10f, "sails turning toward node 1: " + p);
        System.Console.SetError(stderr);
        // Leaving the node it waited on turns it by nothing: no invalid rotation is logged.
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void BoatTurnsBackAtTheRouteEndAfterItsWait()
    {
        Random.InitState(3);
        BoatBehaviour boat = NewBoat(out ParticleSystem particle);
        // Twenty-one frames reach the point where the previous test already finds the boat
        // sailing.
        Frames(21);
        float farthest = 0;
        // Frames run one at a time until the boat waits again, recording the farthest z it
        // reaches; the cap of 2000 ends the loop even if it never waits.
        for (int i = 0; i < 2000 && !boat.IsWaiting; i++)
        {
            farthest = Mathf.Max(farthest, boat.transform.position.z);
            Frames(1);
        }
        // It sails on to the last node before it waits again.
        Assert.True(farthest > 57f, "farthest " + farthest);
        Assert.False(particle.isPlaying);
        // Direction -1 means the boat will next travel back down the route, and it waits snapped
        // exactly onto node 2.
        Assert.Equal(-1, boat.direction);
        Assert.Equal(boat.movementRoute[2].position, boat.transform.position);
        // After its wait the boat sails back toward node 1 and drops below z 55.
        Frames(100);
        Assert.False(boat.IsWaiting);
        Assert.True(boat.transform.position.z < 55f);
    }

    [Fact]
    public void PostEffectsOfTheDeviceClassOrFasterAreDestroyedAtStart()
    {
        NewDevice(2); // a Low device
        GameObject camera = new GameObject("Camera");
        // Any MonoBehaviour can be listed as an effect; three separate components let the test
        // check each entry's outcome on its own.
        MonoBehaviour[] effects = { camera.AddComponent<SoundController>(), camera.AddComponent<SoundController>(), camera.AddComponent<SoundController>() };
        PostEffectsPerformanceHandler handler = camera.AddComponent<PostEffectsPerformanceHandler>();
        // On a Low device the Medium and Low entries are expected to go and the VeryLow one to
        // stay, so a component is removed when its class is the device's class or a faster one.
        handler.effectsToRemove = new[]
        {
            new PostEffectsPerformanceHandler.PerformanceEffectBehaviour { performanceClass = DevicePerformanceClass.Medium, component = effects[0] },
            new PostEffectsPerformanceHandler.PerformanceEffectBehaviour { performanceClass = DevicePerformanceClass.Low, component = effects[1] },
            new PostEffectsPerformanceHandler.PerformanceEffectBehaviour { performanceClass = DevicePerformanceClass.VeryLow, component = effects[2] },
        };
        Frames(1);
        // Destroyed Unity objects compare equal to null through UnityEngine.Object's equality
        // operator, so these checks see the removals after one frame.
        Assert.True(effects[0] == null);
        Assert.True(effects[1] == null);
        Assert.True(effects[2] != null);
    }

    /// <summary>
    /// Maps Low to Simple water at texture size 128 and High to Reflective at 512; no entry covers
    /// any other class.
    /// </summary>
    private static Water NewWater()
    {
        GameObject go = new GameObject("Water");
        Water water = go.AddComponent<Water>();
        go.AddComponent<WaterPerfromanceHandler>().performanceClassSettings = new[]
        {
            new WaterPerfromanceHandler.WaterPerformanceSettings { performanceClass = DevicePerformanceClass.Low, waterMode = Water.WaterMode.Simple, textureSize = 128 },
            new WaterPerfromanceHandler.WaterPerformanceSettings { performanceClass = DevicePerformanceClass.High, waterMode = Water.WaterMode.Reflective, textureSize = 512 },
        };
        return water;
    }

    [Fact]
    public void WaterFollowsTheDeviceClassWhenItInitialisesAndChanges()
    {
        NewDevice(6); // a High device
        Water water = NewWater();
        // After one frame the High device has picked the High entry.
        Frames(1);
        Assert.Equal(Water.WaterMode.Reflective, water.waterMode);
        Assert.Equal(512, water.textureSize);
        // At 0.04 s a frame, 130 frames add up to 5.2 seconds of measured time, enough for the
        // device to be reclassed as Low; the water must follow this change, not just the class it
        // started with.
        Frames(130, 0.04f); // 25 frames a second: a Low device's rate
        Assert.Equal(Water.WaterMode.Simple, water.waterMode);
        Assert.Equal(128, water.textureSize);
        // Frames jittering at a 30 or a 60 cap keep one class.
        DevicePerformance device = DevicePerformance.Instance;
        foreach (float dt in new[] { 1 / 30f, 0.0334f, 1 / 60f, 0.0168f })
        {
            // Each rate runs for about 5.5 seconds, which is about 165 frames at 1/30 or 0.0334
            // and about 330 at 1/60 or 0.0168; frames longer than 0.02 s are expected to give
            // Medium and shorter ones VeryHigh.
            Frames(Mathf.CeilToInt(5.5f / dt), dt);
            Assert.Equal(dt > 0.02f ? DevicePerformanceClass.Medium : DevicePerformanceClass.VeryHigh, device.PerformanceClass);
        }
        // The scene unloads, the device first.
        Object.Destroy(device.gameObject);
        Object.Destroy(water.gameObject);
        Frames(1);
        // The water handler must not throw when it is destroyed after the device; exceptions
        // raised during the frame are collected in this list, which must stay empty.
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WaterKeepsItsSettingsWhenNoEntryMatchesTheClass()
    {
        NewDevice(8); // a VeryHigh device
        Water water = NewWater();
        Frames(1);
        // No entry names VeryHigh, so the test expects Refractive at 256 rather than the settings
        // of either entry.
        Assert.Equal(Water.WaterMode.Refractive, water.waterMode);
        Assert.Equal(256, water.textureSize);
    }

    [Fact]
    public void OneShotCameraObjectIsDestroyedAtStart()
    {
        GameObject go = new GameObject("SnapshotCamera");
        go.AddComponent<Camera>();
        // The object carrying DestroyOnLoad is expected to remove itself, camera and all, within
        // the first frame and without any exception.
        go.AddComponent<DestroyOnLoad>();
        Frames(1);
        Assert.True(go == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RuntimeBatchingCombinesAtStartKeepingTheChildren()
    {
        GameObject root = new GameObject("Buildings");
        MeshRenderer house = Child("House", root).gameObject.AddComponent<MeshRenderer>();
        MeshRenderer shop = Child("Shop", root).gameObject.AddComponent<MeshRenderer>();
        // RuntimeBatching sits on the parent and is expected to statically batch the renderers of
        // its children within one frame.
        root.AddComponent<RuntimeBatching>();
        Frames(1);
        Assert.True(house.isPartOfStaticBatch && shop.isPartOfStaticBatch);
    }
}
