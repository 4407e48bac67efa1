namespace ParkingGame.Gameplay
{
    /// <summary>
    /// States of the level flow run by GameManager.
    /// </summary>
    public enum GameState
    {
        None,
        LoadingLevel,
        Playing,
        EndGameAnimation,
        Finished
    }
}
