/// <summary>
/// Kind of a level; LevelTypeManager picks the level's settings by it.
/// </summary>
public enum LevelType
{
    Parking,
    Delivery,
    MiniGame
}
