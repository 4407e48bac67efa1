/// <summary>
/// One recorded sample of an object, stamped with the game time it was taken at.
/// </summary>
public interface IFrameRecord
{
    float FrameTime { get; set; }
}
