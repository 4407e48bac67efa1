using System;
using System.Collections.Generic;
using DataManagement;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Gameplay
{
    /// <summary>
    /// Runs the level flow: loading, restart and finish, and raises the events the level
    /// elements listen to.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Resources folder that holds the level files, one per level name.
        /// </summary>
        private const string LevelsDirectory = "Levels/";

        public static GameManager Instance { get; private set; }

        public event Action LevelPreload;
        public event Action LevelLoaded;
        public event Action VehicleLoaded;
        public event Action GameRestart;
        public event Action GameFinished;
        public event Action EndGameAnimationStarted;

        public Vehicle Vehicle { get; private set; }

        public BicycleTrailer[] Trailers { get; private set; }

        /// <summary>
        /// Game clock; runs only while playing.
        /// </summary>
        public float ElapsedTime { get; set; }

        public GameState GameState { get; private set; }

        public GameFinishMonitor FinishMonitor { get; private set; }

        public LevelSettings CurrentLevelSettings { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            if (GameState == GameState.Playing)
            {
                ElapsedTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Loads the level chosen in the game settings: its elements get their saved parameters,
        /// then the vehicle and level events are raised.
        /// </summary>
        public void LoadLevel()
        {
            LevelSettings settings = Settings.GameSettings.Instance.levelSettings;
            CurrentLevelSettings = new LevelSettings
            {
                LevelName = settings.LevelName,
                GameMode = settings.GameMode,
                GameDifficulty = settings.GameDifficulty,
                VehicleType = settings.VehicleType,
                EnableIntroCameraAnim = settings.EnableIntroCameraAnim
            };
            Settings.GameSettings.Instance.loadedLevelSettings = CurrentLevelSettings;
            GameState = GameState.LoadingLevel;
            LevelPreload?.Invoke();

            Dictionary<string, Dictionary<object, object>> levelData = new BinaryResourcesDataManager()
                .LoadData<Dictionary<string, Dictionary<object, object>>>(LevelsDirectory + CurrentLevelSettings.LevelName);
            if (levelData != null)
            {
                foreach (LevelElement element in FindObjectsOfType<LevelElement>())
                {
                    Dictionary<object, object> parameters;
                    if (levelData.TryGetValue(element.gameObject.name, out parameters))
                    {
                        element.LoadElementParameters(parameters);
                    }
                }
            }

            Vehicle = FindObjectOfType<Vehicle>();
            FinishMonitor = FindObjectOfType<GameFinishMonitor>();
            Trailers = FindObjectsOfType<BicycleTrailer>();
            ElapsedTime = 0;
            VehicleLoaded?.Invoke();
            LevelLoaded?.Invoke();
            GameState = GameState.Playing;
        }

        /// <summary>
        /// Starts the level again: every level element goes back to its initial state.
        /// </summary>
        public void RestartGame()
        {
            GameRestart?.Invoke();
            foreach (LevelElement element in FindObjectsOfType<LevelElement>())
            {
                element.ResetObjectState();
            }
            ElapsedTime = 0;
            GameState = GameState.Playing;
        }

        /// <summary>
        /// Ends the level: the end animation starts, then the game is finished.
        /// </summary>
        public void FinishGame()
        {
            GameState = GameState.EndGameAnimation;
            EndGameAnimationStarted?.Invoke();
            GameState = GameState.Finished;
            GameFinished?.Invoke();
        }
    }
}
