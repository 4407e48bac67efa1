/*
 * Provides one shared GameConfig, created lazily by the Instance getter the first time it is read.
 * The private constructor loads the config from Configuration/GameConfig through
 * XMLResourcesDataManager, and Config cannot be replaced from outside afterwards.
 */
using DataManagement;

namespace ParkingGame.GameConfiguration
{
    /// <summary>
    /// Holds the game configuration, loaded from its data file on first use.
    /// </summary>
    public class GameConfigDataManager
    {
        private const string ConfigPath = "Configuration/GameConfig";

        private static GameConfigDataManager instance;

        public static GameConfigDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameConfigDataManager();
                }
                return instance;
            }
        }

        public GameConfig Config { get; private set; }

        private GameConfigDataManager()
        {
            Config = new XMLResourcesDataManager().LoadData<GameConfig>(ConfigPath);
        }
    }
}
