/*
 * Tests each level element in a fresh scene built by SceneTest. A test adds a GameManager and the
 * element, calls SaveLevel with the values it wants, then overwrites those values, so the
 * assertions after the first frame prove that the level load put them back. Later steps send
 * OnTriggerEnter and OnTriggerExit messages with vehicle colliders, run frames of a fixed step,
 * and call RestartGame to check that each element resets. The internal builders are shared with
 * GameFlowTests, and Dispose fails any test during which a script message threw.
 */
using System;
using System.Collections.Generic;
using CyroRex;
using Hints;
using Levels;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Level elements, each started by its own script in a scene whose GameManager loads the level.
/// </summary>
public class LevelElementsTests : SceneTest, IDisposable
{
    internal const string LevelName = "levelElementsTest";

    /// <summary>No script message may have thrown (the engine logs and goes on).</summary>
    public void Dispose()
    {
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Vectors count as equal within a distance of 0.001, so float drift from animation steps and
    /// Euler conversions does not fail a test.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");
    }

    /// <summary>
    /// Only red, green and blue are compared; alpha is ignored.
    /// </summary>
    private static void Near(Color expected, Color actual)
    {
        Near(new Vector3(expected.r, expected.g, expected.b), new Vector3(actual.r, actual.g, actual.b));
    }

    private static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    [Fact]
    public void BirdsTakeOffOnVehicleAndResetOnLoadAndRestart()
    {
        GameManager gm = NewGameManager();
        GameObject go = new GameObject("Birds");
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        Animator animator = go.AddComponent<Animator>();
        BirdsBehaviour birds = go.AddComponent<BirdsBehaviour>();
        birds.birdsAnimatorController = animator;
        sphere.radius = 6;
        sphere.center = new Vector3(1, 2, 3);
        SaveLevel(LevelName, birds);
        sphere.radius = 1;
        sphere.center = Vector3.one;

        // The trigger is sent before any frame runs, so the flag is set before the level load; the
        // next frame is expected to clear it and restore the saved collider.
        go.SendMessage("OnTriggerEnter", VehicleCollider());
        Assert.True(animator.GetBool("Triggered"));
        Frames(1);
        Assert.False(animator.GetBool("Triggered"));
        Assert.Equal(6, sphere.radius);
        Near(new Vector3(1, 2, 3), sphere.center);
        // A second take-off followed by a restart must clear the flag again and reset the elapsed
        // time to zero.
        go.SendMessage("OnTriggerEnter", VehicleCollider());
        Frames(2);
        gm.RestartGame();
        Assert.False(animator.GetBool("Triggered"));
        Assert.Equal(0, gm.ElapsedTime);
    }

    /// <summary>A wall whose animation type is set before it wakes, as a scene sets it.</summary>
    internal static BlockingWall NewWall(string name, Material mat, BlockingWall.AnimationType type)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>().sharedMaterial = mat;
        BlockingWall wall = go.AddComponent<BlockingWall>();
        wall.animType = type;
        go.SetActive(true);
        return wall;
    }

    [Fact]
    public void BlockingWallAnimatesSharedMaterialAndKeepsParams()
    {
        NewGameManager();
        Material pointing = new Material(Shader.Find("Unlit")), scaling = new Material(pointing);
        BlockingWall wall = NewWall("Wall", pointing, BlockingWall.AnimationType.Pointing);
        NewWall("Wall2", scaling, BlockingWall.AnimationType.Scaling);
        BoxCollider box = wall.GetComponent<BoxCollider>();
        box.size = new Vector3(4, 3, 0.5f);
        box.center = new Vector3(0, 1.5f, 0);
        wall.waypointIndex = 2;
        wall.deActivateAfterWaypointVisited = true;
        SaveLevel(LevelName, wall);
        // Both collider vectors, the index and the flag are set away from their saved values, so
        // the next checks can only pass from the level file.
        box.size = box.center = Vector3.one;
        wall.waypointIndex = -1;
        wall.deActivateAfterWaypointVisited = false;

        Frames(1, 0.1f);
        Near(new Vector3(4, 3, 0.5f), box.size);
        Near(new Vector3(0, 1.5f, 0), box.center);
        Assert.Equal(2, wall.waypointIndex);
        Assert.True(wall.deActivateAfterWaypointVisited);

        // Offset and scale are read after a first frame, so the next 0.1 s step can be measured as
        // a difference whatever the starting value.
        float x = pointing.GetTextureOffset("_MainTex").x;
        float s = scaling.GetTextureScale("_MainTex").x;
        Frames(1, 0.1f);
        // 0.8 per second: the offset moves 0.08 left, the tint follows it from black to green;
        // the scale shrinks by 0.08 with the texture kept centred.
        Assert.Equal(x - 0.08f, pointing.GetTextureOffset("_MainTex").x, 3);
        Near(Color.Lerp(Color.black, Color.green, 0.08f - x), pointing.GetColor("_TintColor"));
        Assert.Equal(s - 0.08f, scaling.GetTextureScale("_MainTex").x, 3);
        // Keeping the texture centred means offset = (1 - scale) / 2; for a scale of 0.92 that is
        // 0.04.
        Assert.Equal((1 - (s - 0.08f)) / 2, scaling.GetTextureOffset("_MainTex").x, 3);
    }

    private static (HintsTrigger, GameObject) NewHint()
    {
        // Hint1 starts hidden; the trigger's hintNumber of 1 picks it as index 1 of the manager's
        // hints array, after Hint0.
        GameObject hint = new GameObject("Hint1");
        hint.SetActive(false);
        new GameObject("Hints").AddComponent<HintsManager>().hints = new[] { new GameObject("Hint0"), hint };
        GameObject go = new GameObject("HintTrigger");
        go.AddComponent<SphereCollider>();
        HintsTrigger trigger = go.AddComponent<HintsTrigger>();
        trigger.hintNumber = 1;
        // One frame lets the new components start before any trigger message is sent.
        Frames(1);
        return (trigger, hint);
    }

    [Fact]
    public void HintShownOnceUntilRearmed()
    {
        GameManager gm = NewGameManager();
        (HintsTrigger trigger, GameObject hint) = NewHint();
        BoxCollider car = VehicleCollider();
        trigger.SendMessage("OnTriggerEnter", car);
        Assert.True(hint.activeSelf);
        // Hiding the hint by hand shows that a second entry does not show it again; only the
        // restart below rearms the trigger.
        hint.SetActive(false);
        trigger.SendMessage("OnTriggerEnter", car);
        Assert.False(hint.activeSelf);

        gm.RestartGame();
        trigger.SendMessage("OnTriggerEnter", car);
        Assert.True(hint.activeSelf);
    }

    /// <summary>A sign reading "SLOW DOWN" whose text shows at scale 2 while a vehicle is in its area.</summary>
    internal static TextTrigger NewSign(out GameObject fontObject, out GameObject area)
    {
        GameObject sign = new GameObject("Sign");
        TextTrigger textTrigger = sign.AddComponent<TextTrigger>();
        fontObject = Child("Font", sign);
        // The chained assignment puts the same exSpriteFont on the TextTrigger and in the local
        // used below.
        exSpriteFont font = textTrigger.font = fontObject.AddComponent<exSpriteFont>();
        // The sign test's 0.25 s frames are measured against this 0.5 s duration.
        fontObject.AddComponent<GameObjectAnimation>().duration = 0.5f;
        area = Child("Area", sign);
        area.AddComponent<BoxCollider>().isTrigger = true;
        textTrigger.trigger = area.AddComponent<TriggerObject>();
        font.text = "SLOW DOWN";
        fontObject.transform.localScale = new Vector3(2, 2, 2);
        return textTrigger;
    }

    [Fact]
    public void SignTextShowsWhileVehicleInsideAndKeepsParams()
    {
        GameManager gm = NewGameManager();
        TextTrigger textTrigger = NewSign(out GameObject fontObject, out GameObject area);
        exSpriteFont font = textTrigger.font;
        fontObject.transform.position = new Vector3(1, 2, 3);
        area.transform.position = new Vector3(0, 0, 5);
        area.transform.localScale = new Vector3(4, 2, 4);
        area.transform.localRotation = Quaternion.Euler(0, 90, 0);
        SaveLevel(LevelName, textTrigger);
        // Every saved value is now replaced, so each assertion after the first frame checks a
        // loaded value.
        font.text = string.Empty;
        fontObject.transform.position = area.transform.position = Vector3.zero;
        fontObject.transform.localScale = area.transform.localScale = Vector3.one;
        area.transform.localRotation = Quaternion.identity;

        Frames(1);
        Assert.Equal("SLOW DOWN", font.text);
        Near(new Vector3(1, 2, 3), fontObject.transform.position);
        Near(new Vector3(0, 0, 5), area.transform.position);
        Near(new Vector3(4, 2, 4), area.transform.localScale);
        Near(new Vector3(0, 90, 0), area.transform.localRotation.eulerAngles);
        // The scale was 2 when saved, yet the loaded sign starts with its text shrunk to zero
        // until a vehicle enters.
        Near(Vector3.zero, fontObject.transform.localScale);

        // Two colliders of one vehicle enter, so the text must stay shown until both have left.
        BoxCollider body = VehicleCollider("Body"), wheel = VehicleCollider("Wheel");
        area.SendMessage("OnTriggerEnter", body);
        area.SendMessage("OnTriggerEnter", wheel);
        // With the 0.5 s animation, one 0.25 s frame reaches half of scale 2, that is 1, and two
        // more frames complete the growth.
        Frames(1, 0.25f);
        Near(new Vector3(1, 1, 1), fontObject.transform.localScale);
        Frames(2, 0.25f);
        Near(new Vector3(2, 2, 2), fontObject.transform.localScale);
        // Only the body leaves while the wheel stays inside, so three more frames leave the scale
        // at 2.
        area.SendMessage("OnTriggerExit", body);
        Frames(3, 0.25f);
        Near(new Vector3(2, 2, 2), fontObject.transform.localScale);
        area.SendMessage("OnTriggerExit", wheel);
        Frames(3, 0.25f);
        Near(Vector3.zero, fontObject.transform.localScale);

        // A restart with the car inside: its exit follows, and the next entry shows the text again.
        area.SendMessage("OnTriggerEnter", body);
        gm.RestartGame();
        area.SendMessage("OnTriggerExit", body);
        area.SendMessage("OnTriggerEnter", body);
        Frames(3, 0.25f);
        Near(new Vector3(2, 2, 2), fontObject.transform.localScale);
    }

    [Fact]
    public void GhostSettingsKeptThroughLevelFile()
    {
        NewGameManager();
        GhostLevelElement ghost = new GameObject("Ghost").AddComponent<GhostLevelElement>();
        ghost.ghostAssetToLoad = "ghost_level03";
        ghost.loadGhostFileFromResources = true;
        ghost.recordGhostData = true;
        ghost.delayStart = 2.5f;
        SaveLevel(LevelName, ghost);
        // Each ghost field is set to a different value, so the checks below can only pass from the
        // level file.
        ghost.ghostAssetToLoad = null;
        ghost.loadGhostFileFromResources = ghost.recordGhostData = false;
        ghost.delayStart = 0;
        Frames(1);
        Assert.Equal("ghost_level03", ghost.ghostAssetToLoad);
        Assert.True(ghost.loadGhostFileFromResources);
        Assert.True(ghost.recordGhostData);
        Assert.Equal(2.5f, ghost.delayStart);
    }

    /// <summary>A minimap with its map shown and its highlight marker hidden.</summary>
    internal static Minimap NewMinimap()
    {
        GameObject minimap = new GameObject("Minimap");
        Minimap map = minimap.AddComponent<Minimap>();
        map.map = Child("Map", minimap);
        map.highlight = Child("Highlight", minimap);
        map.highlight.SetActive(false);
        return map;
    }

    /// <summary>A red delivery point at (10, 0, 20) for vehicles slower than 5.</summary>
    internal static DeliveryPoint NewDelivery()
    {
        GameObject go = new GameObject("Delivery");
        go.transform.position = new Vector3(10, 0, 20);
        go.AddComponent<BoxCollider>().isTrigger = true;
        DeliveryPoint point = go.AddComponent<DeliveryPoint>();
        point.model = Child("Model", go).transform;
        GameObject area = Child("Area", go);
        // The area gets its own material, so the delivery test can read the particle colour from
        // its renderer.
        area.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        point.particle = area.AddComponent<ParticleWaypointVisual>();
        point.particleColor = Color.red;
        point.maxRequiredSpeed = 5;
        return point;
    }

    [Fact]
    public void DeliveryFinishesOnlyWhileSlowVehicleInside()
    {
        GameManager gm = NewGameManager();
        Minimap map = NewMinimap();
        Vehicle vehicle = new GameObject("Car").AddComponent<Vehicle>();
        DeliveryPoint point = NewDelivery();
        BoxCollider box = point.GetComponent<BoxCollider>();
        box.size = new Vector3(4, 2, 6);
        box.center = new Vector3(0, 1, 1);
        point.model.localPosition = new Vector3(0, 0, 2);
        point.model.localRotation = Quaternion.Euler(0, 45, 0);
        SaveLevel(LevelName, point);
        box.size = box.center = point.model.localPosition = Vector3.one;
        point.model.localRotation = Quaternion.identity;

        Frames(1);
        Near(new Vector3(4, 2, 6), box.size);
        Near(new Vector3(0, 1, 1), box.center);
        Near(new Vector3(0, 0, 2), point.model.localPosition);
        Near(new Vector3(0, 45, 0), point.model.localRotation.eulerAngles);
        // The particle area is expected at the box centre's x and z with y at zero, and scaled to
        // the box size.
        Near(new Vector3(0, 0, 1), point.particle.transform.localPosition);
        Near(new Vector3(4, 2, 6), point.particle.transform.localScale);
        Near(Color.red, point.particle.GetComponent<Renderer>().material.color);
        Assert.True(map.highlight.activeSelf);
        // The minimap highlight is expected to show and move to the delivery point's world
        // position.
        Near(new Vector3(10, 0, 20), map.highlight.transform.position);

        int started = 0, finished = 0;
        // These counters show how many times the GameManager raised each end-of-game event.
        gm.EndGameAnimationStarted += () => started++;
        gm.GameFinished += () => finished++;
        BoxCollider collider = VehicleCollider();
        point.SendMessage("OnTriggerEnter", collider);
        vehicle.Velocity = 5; // as fast as maxRequiredSpeed: not slow enough
        Frames(2);
        Assert.Equal(0, finished);
        point.SendMessage("OnTriggerExit", collider);
        vehicle.Velocity = 2;
        Frames(2);
        Assert.Equal(0, finished); // it has left
        point.SendMessage("OnTriggerEnter", collider);
        gm.RestartGame(); // the vehicle is no longer counted inside
        Frames(2);
        Assert.Equal(0, finished);
        // Only this entry, at velocity 2 below the limit of 5 and with no restart after it,
        // completes the delivery, and each event fires once.
        point.SendMessage("OnTriggerEnter", collider);
        Frames(2);
        Assert.Equal(1, started);
        Assert.Equal(1, finished);
        Assert.Equal(GameState.Finished, gm.GameState);
    }

    internal static Car NewCar()
    {
        GameObject carObject = new GameObject("Car");
        carObject.AddComponent<CarController>();
        carObject.AddComponent<Drivetrain>();
        return carObject.AddComponent<Car>();
    }

    /// <summary>A countdown with three red lights off, three green ones on and three frames off.</summary>
    internal static DelayStart NewDelayStart()
    {
        // Builds three numbered objects with the given active state, so the test can see the
        // countdown switch them.
        GameObject[] Lights(string name, bool on)
        {
            var lights = new[] { new GameObject(name + 0), new GameObject(name + 1), new GameObject(name + 2) };
            Array.ForEach(lights, l => l.SetActive(on));
            return lights;
        }
        GameObject go = new GameObject("DelayStart");
        // The object stays inactive while its fields are set, so DelayStart wakes with them
        // already in place.
        go.SetActive(false);
        DelayStart delay = go.AddComponent<DelayStart>();
        delay.number = new GameObject("Number").AddComponent<exSpriteFont>();
        delay.number.text = "x";
        delay.RedLights = Lights("Red", false);
        delay.GreenLights = Lights("Green", true);
        delay.LightFrames = Lights("Frame", false);
        go.SetActive(true);
        return delay;
    }

    [Fact]
    public void CountdownLetsCarDriveAtGo()
    {
        NewGameManager();
        DelayStart delay = NewDelayStart();
        Car car = NewCar();
        exSpriteFont number = delay.number;
        int On(GameObject[] lights) => Array.FindAll(lights, l => l.activeSelf).Length;

        // After the first frame the countdown is expected to show three red lights, no green
        // lights and three frames, with the number cleared.
        Frames(1);
        Assert.False(car.CanDrive);
        Assert.Equal(3, On(delay.RedLights));
        Assert.Equal(0, On(delay.GreenLights));
        Assert.Equal(3, On(delay.LightFrames));
        Assert.Equal(string.Empty, number.text);
        float changed = Time.time;
        var seen = new List<string>();
        string last = number.text;
        // Seventy 0.1 s frames cover seven seconds; only frames where the number text changes are
        // recorded.
        for (int i = 0; i < 70; i++)
        {
            EngineHost.RunFrame(0.1f);
            if (number.text == last)
            {
                continue;
            }
            last = number.text;
            // A second apart, give or take the 0.1 s frame.
            Assert.Equal(1, Time.time - changed, 0.15f);
            changed = Time.time;
            // Each entry reads number, then the count of red, green and frame objects that are on,
            // then CanDrive; "3:203False" means 3 shown, two red lights, no green lights, three
            // frames, and the car still held.
            seen.Add($"{last}:{On(delay.RedLights)}{On(delay.GreenLights)}{On(delay.LightFrames)}{car.CanDrive}");
        }
        // The expected run turns one red light off per number, lets the car drive at GO!, and a
        // second later clears the text with the frames off.
        Assert.Equal(new[] { "3:203False", "2:103False", "1:003False", "GO!:033True", ":030True" }, seen);
        Near(Color.green, number.topColor);
    }

    private static TimeProperties Props(string name, float value)
    {
        TimeProperties props = new GameObject(name).AddComponent<TimeProperties>();
        // Each gradient gets the value in one channel, so the three profiles differ; grad1 is
        // later checked doubled by the colorMultiplier of 2.
        props.grad1 = new Color(value, 0, 0);
        props.grad2 = new Color(0, value, 0);
        props.grad3 = new Color(0, 0, value);
        props.colorMultiplier = 2;
        props.lightColor = new Color(value, value, 0);
        props.lightIntenity = value;
        props.lightShadowStrength = value;
        props.skybox = new Material(Shader.Find("Skybox/Procedural"));
        props.skyboxExposure = value * 4;
        return props;
    }

    internal static RealTimeManager NewRealTime()
    {
        RealTimeManager manager = new GameObject("RealTime").AddComponent<RealTimeManager>();
        manager.Day = Props("Day", 0.9f);
        manager.Afternoon = Props("Afternoon", 0.6f);
        manager.Night = Props("Night", 0.2f);
        return manager;
    }

    /// <summary>Sets the local time zone so that the local hour is now the given one.</summary>
    private static void LocalHour(int hour)
    {
        // The offset is the hour difference folded into 0..23; for a target of 10 at UTC hour 22,
        // (10 - 22) % 24 is -12, and adding 24 gives 12.
        int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
        // Offsets over 14 wrap to negative ones, keeping the range -9..14; a difference of 19
        // becomes -5.
        offset = offset > 14 ? offset - 24 : offset;
        // Etc zone names carry the inverted sign, so an offset of +12 is written Etc/GMT-12 and -5
        // is written Etc/GMT+5.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
        // TimeZoneInfo caches the local zone, so the cache is cleared for the new TZ to take
        // effect.
        TimeZoneInfo.ClearCachedData();
    }

    [Fact]
    public void TimeOfDayFollowsLocalHourOnLoadAndRestart()
    {
        GameManager gm = NewGameManager();
        RealTimeManager manager = NewRealTime();
        Light sun = new GameObject("Sun").AddComponent<Light>();
        void AssertTimeOfDay(TimeProperties expected)
        {
            // The ambient sky colour is expected to be grad1 times the colour multiplier of 2; the
            // equator and ground gradients are expected unchanged.
            Near(expected.grad1 * 2, RenderSettings.ambientSkyColor);
            Near(expected.grad2, RenderSettings.ambientEquatorColor);
            Near(expected.grad3, RenderSettings.ambientGroundColor);
            Assert.Same(expected.skybox, RenderSettings.skybox);
            Assert.Equal(expected.skyboxExposure, expected.skybox.GetFloat("_Exposure"));
            Near(expected.lightColor, sun.color);
            Assert.Equal(expected.lightIntenity, sun.intensity);
            Assert.Equal(expected.lightShadowStrength, sun.shadowStrength);
        }

        LocalHour(10);
        Frames(1);
        AssertTimeOfDay(manager.Day);
        // The hour changes before the restart, so the restart is expected to read the clock again
        // and switch to night.
        LocalHour(22);
        gm.RestartGame();
        AssertTimeOfDay(manager.Night);
        // TZ is removed and the cache cleared, so later tests use the machine's own zone.
        Environment.SetEnvironmentVariable("TZ", null);
        TimeZoneInfo.ClearCachedData();
    }

    /// <summary>MiniGame levels hide the minimap and count down; Delivery has no entry (defaults).</summary>
    private static LevelTypeManager NewLevelTypeManager()
    {
        // The config starts at Stars, CountUp and no timeout with the minimap on, so both applying
        // a level type and restoring afterwards can be seen.
        GameConfig config = GameConfigDataManager.Instance.Config;
        config.ScoringMode = ScoringMode.Stars;
        config.TimeSettings.TimeFlow = TimeFlow.CountUp;
        config.TimeSettings.TimeoutBehaviour = TimeoutBehaviour.None;
        Minimap.isMapEnabled = true;
        LevelTypeManager manager = new GameObject("LevelTypeManager").AddComponent<LevelTypeManager>();
        // The defaults use Time scoring with the minimap on; only MiniGame has its own entry.
        manager.defaultSettings = new LevelTypeManager.SpecificSettings { isMinimapEnabled = true, scoringMode = ScoringMode.Time };
        manager.levelTypeSettings = new List<LevelTypeManager.LevelTypeSpecificSettings>
        {
            new LevelTypeManager.LevelTypeSpecificSettings
            {
                levelType = LevelType.MiniGame,
                settings = new LevelTypeManager.SpecificSettings { scoringMode = ScoringMode.Time, timeFlow = TimeFlow.CountDown, timeoutBehavoiur = TimeoutBehaviour.FailLevel }
            }
        };
        LevelTypeSettings asset = manager.levelTypeSettingsAsset = ScriptableObject.CreateInstance<LevelTypeSettings>();
        // The asset maps level names to types; level08 is Delivery, which has no specific
        // settings.
        asset.levelTypeData.Add(new LevelNameType { levelName = "level07", levelType = LevelType.MiniGame });
        asset.levelTypeData.Add(new LevelNameType { levelName = "level08", levelType = LevelType.Delivery });
        asset.levelTypeData.Add(new LevelNameType { levelName = "level12", levelType = LevelType.MiniGame });
        return manager;
    }

    private static void AssertConfig(bool map, ScoringMode scoring, TimeFlow flow, TimeoutBehaviour timeout)
    {
        GameConfig c = GameConfigDataManager.Instance.Config;
        Assert.Equal((map, scoring, flow, timeout), (Minimap.isMapEnabled, c.ScoringMode, c.TimeSettings.TimeFlow, c.TimeSettings.TimeoutBehaviour));
    }

    [Fact]
    public void LevelTypePicksSettingsAndDestroyRestoresConfig()
    {
        NewGameManager();
        GameObject mapObject = NewMinimap().map;
        LevelTypeManager manager = NewLevelTypeManager();
        LevelTypeSettings asset = manager.levelTypeSettingsAsset;
        Settings.GameSettings.Instance.levelSettings.LevelName = "level07";
        Frames(1);
        AssertConfig(false, ScoringMode.Time, TimeFlow.CountDown, TimeoutBehaviour.FailLevel);
        Assert.False(mapObject.activeSelf);
        // Destroying the manager is expected to restore the config and minimap state that held
        // before the level type was applied.
        Object.DestroyImmediate(manager.gameObject);
        Frames(1);
        AssertConfig(true, ScoringMode.Stars, TimeFlow.CountUp, TimeoutBehaviour.None);
        Assert.True(mapObject.activeSelf);
        // A lookup by number is expected to find the MiniGame entry for 7; 9 matches no listed
        // level and gives -1.
        Assert.Equal(LevelType.MiniGame, asset.GetLevelType(7));
        Assert.Equal((int)LevelType.Delivery, asset.GetLevelTypeInt("level08"));
        Assert.Equal(-1, asset.GetLevelTypeInt(9));
        Assert.Equal(new[] { "level07", "level12" }, asset.GetAllLevelsWithLevelType(LevelType.MiniGame));
    }

    [Fact]
    public void MinimapCameraRegisteredWithFourThirdsAspect()
    {
        GameObject go = new GameObject("MinimapCamera");
        Camera camera = go.AddComponent<Camera>();
        go.AddComponent<RegisterMinimapCamera>();
        // Adding the component is expected to register the camera in a static field and set its
        // aspect to 4:3; destroying it clears the field.
        Assert.Same(camera, Minimap.minmapCamera);
        Assert.Equal(4f / 3f, camera.aspect, 4);
        Object.DestroyImmediate(go);
        Assert.Null(Minimap.minmapCamera);
    }

    [Fact]
    public void HintsTriggerIgnoresOtherLayers()
    {
        (HintsTrigger trigger, GameObject hint) = NewHint();
        // A collider on the default layer is not a vehicle, so the hint stays hidden.
        trigger.SendMessage("OnTriggerEnter", new GameObject("Rock").AddComponent<BoxCollider>());
        Assert.False(hint.activeSelf);
    }

    [Fact]
    public void LevelTypeWithoutSettingsTakesTheDefaultsAndAnUnlistedLevelChangesNothing()
    {
        foreach ((string level, ScoringMode scoring) in new[] { ("level08", ScoringMode.Time), ("level99", ScoringMode.Stars) })
        {
            // Each pass clears the engine host, so the two level names each start from a fresh
            // scene.
            EngineHost.Clear();
            NewGameManager();
            NewLevelTypeManager();
            Settings.GameSettings.Instance.levelSettings.LevelName = level;
            Frames(1);
            // level08 takes the defaults with Time scoring; level99 is unlisted and leaves the
            // Stars mode set by the builder.
            AssertConfig(true, scoring, TimeFlow.CountUp, TimeoutBehaviour.None);
        }
    }
}
