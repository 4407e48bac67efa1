/// <summary>
/// Records one object's state while the game plays and puts it back while the game is rewound.
/// GameStateRecorder drives every registered recorder.
/// </summary>
public interface IObjectStateRecorder
{
    IObjectState ObjectState { get; }

    float BufferLengthSeconds { get; set; }

    /// <summary>
    /// Forgets what was recorded.
    /// </summary>
    void Reset();

    /// <summary>
    /// Prepares the recorded state for a buffer of the given length.
    /// </summary>
    void InitObject(float bufferLengthSeconds);

    void StartRewind(float time);

    /// <summary>
    /// Ends a rewind at the given time; what was recorded after it is dropped.
    /// </summary>
    void StopRewind(float time);

    void RecordFrame(float time);

    /// <summary>
    /// Puts the object in the state it had at the given time.
    /// </summary>
    void SetFrame(float time);
}
