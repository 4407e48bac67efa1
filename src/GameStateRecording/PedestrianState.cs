/*
 * Holds one pedestrian's recorded state in two parts. The first is a fixed-size array of pose
 * records, which the constructor allocates and fills. The second is nine ValueChangeTracker
 * histories for its crash, initialization, timing, animator and route values. The trackers start
 * null and are created only by Clear, so Clear must run before any of them is used. Clear swaps in
 * new empty trackers and leaves the records array untouched.
 */
using System;
using ParkingGame.Traffic_v2;

namespace GameStateRecording
{
    /// <summary>
    /// Recorded state of a pedestrian: its interval pose records and the timed history of its
    /// route, crash and animator values.
    /// </summary>
    [Serializable]
    public class PedestrianState : IObjectState
    {
        public PedestrianStateRecord[] records;

        public ValueChangeTracker<bool> crashed;
        public ValueChangeTracker<bool> initialized;
        public ValueChangeTracker<float> invisibleStartTime;
        public ValueChangeTracker<float> animationTime;
        public ValueChangeTracker<int> nextGroup;
        public ValueChangeTracker<int> animatorState;
        public ValueChangeTracker<TrafficLineGroup> currentGroup;
        public ValueChangeTracker<TrafficPointData> currentPoint;
        public ValueChangeTracker<TrafficPointData> nextPoint;

        /// <summary>
        /// recordsBufferSize fixes the array length once, and every slot gets its own record, so no
        /// slot is null.
        /// </summary>
        public PedestrianState(int recordsBufferSize)
        {
            records = new PedestrianStateRecord[recordsBufferSize];
            for (int i = 0; i < recordsBufferSize; i++)
            {
                records[i] = new PedestrianStateRecord();
            }
        }

        /// <summary>
        /// Empties every history.
        /// </summary>
        public void Clear()
        {
            crashed = new ValueChangeTracker<bool>();
            initialized = new ValueChangeTracker<bool>();
            invisibleStartTime = new ValueChangeTracker<float>();
            animationTime = new ValueChangeTracker<float>();
            nextGroup = new ValueChangeTracker<int>();
            animatorState = new ValueChangeTracker<int>();
            currentGroup = new ValueChangeTracker<TrafficLineGroup>();
            currentPoint = new ValueChangeTracker<TrafficPointData>();
            nextPoint = new ValueChangeTracker<TrafficPointData>();
        }
    }
}
