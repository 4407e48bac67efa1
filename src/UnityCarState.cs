/*
 * Per-car recorded state: change trackers for gear values, plus a preallocated buffer of frame
 * records sized to the vehicle's wheel count.
 */
using System;

[Serializable]
public class UnityCarState : IObjectState
{
    public ValueChangeTracker<int> gearChanges;
    public ValueChangeTracker<int> targetControllerGearChanges;
    public ValueChangeTracker<bool> targetGearAutomaticChanges;
    public UnityCarStateRecord[] records;

    public UnityCarState(int recordsBufferSize, int vehicleWheelsCount)
    {
        // The caller sets the length, one slot per buffered frame.
        records = new UnityCarStateRecord[recordsBufferSize];
        for (int i = 0; i < recordsBufferSize; i++)
        {
            records[i] = new UnityCarStateRecord(vehicleWheelsCount);
        }
    }
}
