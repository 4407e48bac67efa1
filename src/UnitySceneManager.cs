/// <summary>
/// Names of the game's scenes.
/// </summary>
public static class UnitySceneManager
{
    /// <summary>
    /// The scene that plays a level (the one in Settings.GameSettings).
    /// </summary>
    public const string GameSceneName = "Game";
}
