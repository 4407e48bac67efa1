namespace ParkingGame.GameConfiguration
{
    public enum ScoringMode
    {
        Stars,
        Time
    }

    public enum TimeFlow
    {
        CountUp,
        CountDown
    }

    public enum TimeoutBehaviour
    {
        None,
        FailLevel
    }

    /// <summary>
    /// Game configuration, read from Resources/Configuration/GameConfig.xml.
    /// </summary>
    public class GameConfig
    {
        public ScoringMode ScoringMode { get; set; }

        public TimeSettings TimeSettings { get; set; } = new TimeSettings();
    }

    /// <summary>
    /// How the level clock runs and what happens when it runs out.
    /// </summary>
    public class TimeSettings
    {
        public TimeFlow TimeFlow { get; set; }

        public TimeoutBehaviour TimeoutBehaviour { get; set; }
    }
}
