using System;
using System.Collections.Generic;
using System.IO;
using CyroRex;
using DataManagement;
using Levels;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using UnityEngine;
using Xunit;

public class GameFlowTests : SceneTest
{
    /// <summary>Writes a level file as the level editor saves it, from the elements' own parameters.</summary>
    internal static void SaveLevel(string levelName, params LevelElement[] elements)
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

    [Fact]
    public void LoadingHandsParametersInBeforeLevelLoadedAndVehicleLoadedSeesLoadingLevel()
    {
        GameManager manager = NewGameManager();
        GhostLevelElement ghost = new GameObject("Ghost").AddComponent<GhostLevelElement>();
        ghost.ghostAssetToLoad = "ghost01";
        ghost.delayStart = 2.5f;
        SaveLevel("flowLevel", ghost);
        ghost.ghostAssetToLoad = null;
        ghost.delayStart = 0;
        new GameObject("Car").AddComponent<Car>();

        List<string> seen = new List<string>();
        manager.LevelPreload += () => seen.Add("preload " + ghost.ghostAssetToLoad);
        manager.VehicleLoaded += () => seen.Add("vehicle " + manager.GameState + " " + (manager.Vehicle != null));
        manager.LevelLoaded += () => seen.Add("loaded " + ghost.ghostAssetToLoad + " " + ghost.delayStart);
        manager.LoadLevel();

        Assert.Equal(new[] { "preload ", "vehicle LoadingLevel True", "loaded ghost01 2.5" }, seen);
        Assert.Equal("flowLevel", Settings.GameSettings.Instance.loadedLevelSettings.LevelName);
        Assert.Equal(GameState.Playing, manager.GameState);
        Frames(10, 0.1f);
        Assert.Equal(1f, manager.ElapsedTime, 3);
    }

    [Fact]
    public void LevelWithoutFileLeavesElementsAsTheyAre()
    {
        GameManager manager = NewGameManager();
        GhostLevelElement ghost = new GameObject("Ghost").AddComponent<GhostLevelElement>();
        ghost.delayStart = 4f;
        Settings.GameSettings.Instance.levelSettings.LevelName = "noSuchLevel";
        manager.LoadLevel();
        Assert.Equal(4f, ghost.delayStart);
    }

    [Fact]
    public void RestartResetsLevelElementsAndFinishRaisesEndEventsInOrder()
    {
        GameManager manager = NewGameManager();
        DeliveryPoint delivery = new GameObject("Delivery").AddComponent<DeliveryPoint>();
        manager.LoadLevel();
        delivery.gameObject.SendMessage("OnTriggerEnter", VehicleCollider());
        Assert.Equal(1, delivery.collidersInside);

        bool restarted = false;
        manager.GameRestart += () => restarted = true;
        Frames(5);
        manager.RestartGame();
        Assert.True(restarted);
        Assert.Equal(0, delivery.collidersInside);
        Assert.Equal(0f, manager.ElapsedTime);

        List<string> seen = new List<string>();
        manager.EndGameAnimationStarted += () => seen.Add("end animation " + manager.GameState);
        manager.GameFinished += () => seen.Add("finished");
        manager.FinishGame();
        Assert.Equal(new[] { "end animation EndGameAnimation", "finished" }, seen);
    }

    [Fact]
    public void ParameterDictionaryRoundTripsThroughTheBinarySerializer()
    {
        Transform source = new GameObject("Sign").transform;
        source.position = new Vector3(1, 2, 3);
        source.localScale = new Vector3(2, 2, 2);
        source.eulerAngles = new Vector3(0, 90, 0);
        Dictionary<object, object> parameters = new Dictionary<object, object>
        {
            ["float"] = 1.5f, ["int"] = 7, ["bool"] = true, ["string"] = "text",
            ["array"] = new float[] { 1, 2, 3 }, ["transform"] = new TransformValue(source)
        };

        Dictionary<object, object> copy = Serializer.Deserialize<Dictionary<object, object>>(Serializer.Serialize(parameters));

        Assert.Equal(1.5f, (float)copy["float"]);
        Assert.Equal(7, (int)copy["int"]);
        Assert.True((bool)copy["bool"]);
        Assert.Equal("text", (string)copy["string"]);
        Assert.Equal(new float[] { 1, 2, 3 }, (float[])copy["array"]);
        TransformValue value = (TransformValue)copy["transform"];
        Assert.Equal(new Vector3(1, 2, 3), value.Position);
        Assert.Equal(new Vector3(2, 2, 2), value.Scale);
        Assert.Equal(90f, value.Rotation.y, 3);
    }

    [Fact]
    public void DataFilesLoadIntoObjectsAndPrefsSurviveANewRun()
    {
        GameConfig config = new XMLResourcesDataManager().LoadData<GameConfig>("Configuration/GameConfig");
        Assert.Equal(TimeFlow.CountUp, config.TimeSettings.TimeFlow);

        GhostLevelElement ghost = new GameObject("Ghost").AddComponent<GhostLevelElement>();
        ghost.delayStart = 1.5f;
        SaveLevel("dataLevel", ghost);
        Dictionary<string, Dictionary<object, object>> level = new BinaryResourcesDataManager()
            .LoadData<Dictionary<string, Dictionary<object, object>>>("Levels/dataLevel");
        Assert.Equal(1.5f, (float)level["Ghost"]["delayStart"]);

        DocsDataManager docs = new DocsDataManager();
        docs.SaveData("save/progress", new int[] { 3, 1 });
        PluginAgents.RemotePrefsAgent.Reload();
        Assert.Equal(new int[] { 3, 1 }, new DocsDataManager().LoadData<int[]>("save/progress"));
        Assert.Null(docs.LoadData<int[]>("save/missing"));
    }
}
