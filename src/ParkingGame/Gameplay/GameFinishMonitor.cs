using ParkingGame.Levels;

namespace ParkingGame.Gameplay
{
    /// <summary>
    /// Level element that finishes the game while playing once its end condition holds.
    /// </summary>
    public class GameFinishMonitor : LevelElement
    {
        protected virtual bool CanEndGame()
        {
            return false;
        }

        protected virtual void EndGame()
        {
            GameManager.Instance.FinishGame();
        }

        private void Update()
        {
            if (GameManager.Instance != null && GameManager.Instance.GameState == GameState.Playing && CanEndGame())
            {
                EndGame();
            }
        }
    }
}
