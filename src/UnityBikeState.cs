/// <summary>
/// State of a bike: change histories of its gear, the controller's target gear and the automatic
/// flag, plus a preallocated buffer of records, each built for the vehicle's wheel count.
/// </summary>
[System.Serializable]
public class UnityBikeState : IObjectState
{
    public ValueChangeTracker<int> gearChanges;
    public ValueChangeTracker<int> targetControllerGearChanges;
    public ValueChangeTracker<bool> targetGearAutomaticChanges;
    public UnityBikeStateRecord[] records;

    public UnityBikeState(int recordsBufferSize, int vehicleWheelsCount)
    {
        records = new UnityBikeStateRecord[recordsBufferSize];
        for (int i = 0; i < recordsBufferSize; i++)
        {
            records[i] = new UnityBikeStateRecord(vehicleWheelsCount);
        }
    }
}
