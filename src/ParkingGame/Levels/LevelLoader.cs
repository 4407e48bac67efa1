using UnityEngine.SceneManagement;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Leaves the menus for a level: loads the game scene, whose GameManager then plays the level
    /// set in Settings.GameSettings.
    /// </summary>
    public static class LevelLoader
    {
        public static void LoadLevel(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
