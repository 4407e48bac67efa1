/// <summary>
/// Marks the recorded state a recorder keeps for one object.
/// </summary>
public interface IObjectState
{
}
