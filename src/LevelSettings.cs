/// <summary>
/// What level to play, and how.
/// </summary>
public class LevelSettings
{
    public string LevelName;
    public GameMode GameMode;
    public GameDifficulty GameDifficulty;
    public VehicleType VehicleType;
    public bool EnableIntroCameraAnim;
}

public enum GameMode
{
    Template,
    Sandbox
}

public enum GameDifficulty
{
    Normal
}
