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

        /// <summary>
        /// The game scene plays the level set in the game settings. This object comes first in the
        /// scene, so the elements get their parameters before their own Start.
        /// </summary>
        private void Start()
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
        }

        /// <summary>
        /// The first frame, after every Start, ends the loading; then the clock runs while playing.
        /// While rewinding, the recorder sets the clock to the time it has reached.
        /// </summary>
        private void Update()
        {
            if (GameState == GameState.LoadingLevel)
            {
                Vehicle = FindObjectOfType<Vehicle>();
                FinishMonitor = FindObjectOfType<GameFinishMonitor>();
                Trailers = FindObjectsOfType<BicycleTrailer>();
                ElapsedTime = 0;
                VehicleLoaded?.Invoke();
                LevelLoaded?.Invoke();
                GameState = GameState.Playing;
            }
            else if (GameState == GameState.Playing && !(GameStateRecorder.Instance && GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding))
            {
                ElapsedTime += Time.deltaTime;
            }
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
            // The bikes are back at their checkpoints: each trailer fills from its first point again.
            foreach (BicycleTrailer trailer in Trailers)
            {
                trailer.avalableSpaceIndex = trailer.attachingPoints.Count > 0 ? 0 : -1;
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
