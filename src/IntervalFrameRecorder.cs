using UnityEngine;

/// <summary>
/// Base of the recorders that sample an object every recordInterval seconds into a ring buffer
/// of records and, on rewind, put it back by interpolating between the two records around the
/// requested time.
/// </summary>
public abstract class IntervalFrameRecorder<T> : MonoBehaviour, IObjectStateRecorder where T : IFrameRecord
{
    /// <summary>
    /// Seconds between two records.
    /// </summary>
    public float recordInterval = 0.1f;

    /// <summary>
    /// Slot the next record is written to.
    /// </summary>
    private int nextIndex;

    /// <summary>
    /// Number of slots holding a record, up to Records.Length.
    /// </summary>
    private int recordCount;

    private float lastRecordTime;

    public abstract IObjectState ObjectState { get; }

    /// <summary>
    /// The buffer's slots, allocated by the subclass.
    /// </summary>
    public abstract T[] Records { get; }

    public float BufferLengthSeconds { get; set; }

    /// <summary>
    /// Registers with the scene's GameStateRecorder when recording is on.
    /// </summary>
    protected virtual void Awake()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            GameStateRecorder.Instance.RegisterRecorder(this);
        }
    }

    public virtual void InitObject(float bufferLengthSeconds)
    {
        BufferLengthSeconds = bufferLengthSeconds;
        Reset();
    }

    public virtual void Reset()
    {
        nextIndex = 0;
        recordCount = 0;
    }

    /// <summary>
    /// Writes a record when recordInterval has passed since the last one, overwriting the oldest
    /// once the buffer is full. A time before the last record (after a rewind) first drops the
    /// records after it.
    /// </summary>
    public virtual void RecordFrame(float time)
    {
        DropRecordsAfter(time);
        if (recordCount > 0 && time - lastRecordTime < recordInterval)
        {
            return;
        }
        T[] records = Records;
        T record = records[nextIndex];
        SetRecordValue(time, ref record);
        records[nextIndex] = record;
        nextIndex = (nextIndex + 1) % records.Length;
        if (recordCount < records.Length)
        {
            recordCount++;
        }
        lastRecordTime = time;
    }

    /// <summary>
    /// Applies the newest record at or before time, blended toward the one after it; before the
    /// oldest record the oldest is applied as it is.
    /// </summary>
    public virtual void SetFrame(float time)
    {
        if (recordCount == 0)
        {
            return;
        }
        T[] records = Records;
        T recordNext = default(T);
        // Walks from the newest record back; the ring's order is the time order.
        for (int i = 1; i <= recordCount; i++)
        {
            T record = records[(nextIndex - i + records.Length) % records.Length];
            if (record.FrameTime <= time || i == recordCount)
            {
                float progress = 0f;
                if (recordNext != null && record.FrameTime <= time)
                {
                    progress = Mathf.Clamp01((time - record.FrameTime) / (recordNext.FrameTime - record.FrameTime));
                }
                else
                {
                    recordNext = default(T);
                }
                SetObjectState(record, recordNext, progress);
                return;
            }
            recordNext = record;
        }
    }

    public virtual void StartRewind(float time)
    {
    }

    /// <summary>
    /// Drops the records taken after time, so recording goes on from there.
    /// </summary>
    public virtual void StopRewind(float time)
    {
        DropRecordsAfter(time);
    }

    private void DropRecordsAfter(float time)
    {
        T[] records = Records;
        while (recordCount > 0 && records[(nextIndex - 1 + records.Length) % records.Length].FrameTime > time)
        {
            nextIndex = (nextIndex - 1 + records.Length) % records.Length;
            recordCount--;
        }
        if (recordCount > 0)
        {
            lastRecordTime = records[(nextIndex - 1 + records.Length) % records.Length].FrameTime;
        }
    }

    /// <summary>
    /// Fills a buffer slot with the object's state at time.
    /// </summary>
    protected abstract void SetRecordValue(float time, ref T record);

    /// <summary>
    /// Puts the object in the state of record, blended toward recordNext (null when there is no
    /// later record) by progress from 0 to 1.
    /// </summary>
    protected abstract void SetObjectState(T record, T recordNext, float progress);
}
