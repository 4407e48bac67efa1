/*
 * Drives whole-scene flows through the engine host. One test builds a level with a wall, sign,
 * minimap, delivery point, time-of-day manager, waypoint arrows, countdown and car. It saves the
 * level, spoils the saved values, and checks after the first frame that each element took its
 * loaded state and reacts to triggers. The other test reads the game configuration and a saved
 * level through the data managers, and shows that prefs written by DocsDataManager survive a
 * reload of the remote prefs agent. Builders and the Near check come from LevelElementsTests
 * through the static using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CyroRex;
using DataManagement;
using Levels;
using ParkingGame.GameConfiguration;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using UnityEngine;
using Xunit;
using static LevelElementsTests;

public class GameFlowTests : SceneTest
{
    [Fact]
    public void LevelStartsByItselfAndEachElementTakesItsLoad()
    {
        NewGameManager();
        WaypointManager waypoints = new GameObject("Waypoints").AddComponent<WaypointManager>();
        waypoints.waypoints.Add(new GameObject("Waypoint").AddComponent<Waypoint>());
        new GameObject("POIs").AddComponent<PointsOfInterestManager>();
        BlockingWall wall = NewWall("Wall", new Material(Shader.Find("Unlit")), BlockingWall.AnimationType.Pointing);
        wall.waypointIndex = 0;
        TextTrigger sign = NewSign(out GameObject font, out GameObject area);
        Minimap map = NewMinimap();
        DeliveryPoint delivery = NewDelivery();
        RealTimeManager realTime = NewRealTime();
        WaypointArrow arrows = new GameObject("Arrows").AddComponent<WaypointArrow>();
        arrows.gameplayArrowPrefab = new GameObject("ArrowPrefab", typeof(MeshRenderer));
        arrows.carCameraTransform = new GameObject("Camera").transform;
        NewDelayStart();
        Car car = NewCar();
        SaveLevel(LevelName, wall, sign, delivery);
        // These values change after SaveLevel, so the first-frame assertions can only pass if the
        // level load puts the saved waypoint index and font scale back.
        wall.waypointIndex = -1;
        font.transform.localScale = Vector3.one;

        Frames(1);
        // With waypoint index 0 loaded, the wall starts hidden; entering waypoint 0 below is
        // expected to show it.
        Assert.False(wall.gameObject.activeSelf);
        Near(Vector3.zero, font.transform.localScale);
        Assert.True(map.highlight.activeSelf);
        Assert.Contains(RenderSettings.skybox, new[] { realTime.Day.skybox, realTime.Afternoon.skybox, realTime.Night.skybox });
        // One waypoint is registered, so one arrow is expected under the arrows object.
        Assert.Equal(1, arrows.transform.childCount);
        Assert.False(car.CanDrive);

        waypoints.waypoints[0].SendMessage("OnTriggerEnter", VehicleCollider());
        Assert.True(wall.gameObject.activeSelf);
        area.SendMessage("OnTriggerEnter", VehicleCollider());
        // Fifty frames of 0.1 s give five seconds, enough for the countdown to release the car and
        // for the sign text to grow to scale 2.
        Frames(50, 0.1f);
        Near(new Vector3(2, 2, 2), font.transform.localScale);
        Assert.True(car.CanDrive);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DataFilesLoadIntoObjectsAndPrefsSurviveANewRun()
    {
        GameConfig config = new XMLResourcesDataManager().LoadData<GameConfig>("Configuration/GameConfig");
        Assert.Equal(TimeFlow.CountUp, config.TimeSettings.TimeFlow);

        GhostLevelElement ghost = new GameObject("Ghost").AddComponent<GhostLevelElement>();
        ghost.delayStart = 1.5f;
        SaveLevel("dataLevel", ghost);
        // The binary level is keyed first by object name and then by field name, with each value
        // boxed as object.
        Dictionary<string, Dictionary<object, object>> level = new BinaryResourcesDataManager()
            .LoadData<Dictionary<string, Dictionary<object, object>>>("Levels/dataLevel");
        Assert.Equal(1.5f, (float)level["Ghost"]["delayStart"]);

        // A first run: no prefs saved yet, so a missing key gives the default.
        File.Delete(Path.Combine(AppContext.BaseDirectory, "remoteprefs.txt"));
        // Reload after deleting the file makes the agent start empty, so the first load returns
        // null.
        PluginAgents.RemotePrefsAgent.Reload();
        DocsDataManager docs = new DocsDataManager();
        Assert.Null(docs.LoadData<int[]>("save/progress"));
        docs.SaveData("save/progress", new int[] { 3, 1 });
        // Reloading before reading with a new manager shows that the saved array comes back from
        // the written prefs.
        PluginAgents.RemotePrefsAgent.Reload();
        Assert.Equal(new int[] { 3, 1 }, new DocsDataManager().LoadData<int[]>("save/progress"));
    }
}
