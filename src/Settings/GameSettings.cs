namespace Settings
{
    /// <summary>
    /// Settings shared between the menus and the game: the level chosen and the one loaded.
    /// </summary>
    public class GameSettings
    {
        private static GameSettings instance;

        public static GameSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameSettings();
                }
                return instance;
            }
        }

        public LevelSettings levelSettings = new LevelSettings();

        public LevelSettings loadedLevelSettings;
    }
}
