/*
 * Remembers when a traffic group trigger first became visited. Rewinding to before that time
 * unsets the visited flag, and replaying past it sets the flag again.
 */
using UnityEngine;
using ParkingGame.Traffic_v2;

[System.Serializable]
public class TrafficGroupTriggerState : IObjectState
{
    public float wasVisitedChangeTime;

    public TrafficGroupTriggerState()
    {

    }
}

namespace GameStateRecording
{
    public class TrafficGroupTriggerStateRecorder : MonoBehaviour, IObjectStateRecorder
    {
        private TrafficGroupTriggerState trafficGroupTriggerState;
        private TrafficGroupTrigger trafficGroupTrigger;
        /// <summary>
        /// Set once the visit time is stored, so later frames do not overwrite that time.
        /// </summary>
        private bool trafficGroupWasVisitRecorded = false;

        public IObjectState ObjectState => trafficGroupTriggerState;
        public float BufferLengthSeconds { get; set; } = 0;

        private void Awake()
        {
            // The trigger is looked up only when recording is enabled. Otherwise it stays null and
            // RecordFrame does nothing.
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                trafficGroupTrigger = GetComponent<TrafficGroupTrigger>();
                GameStateRecorder.Instance.RegisterRecorder(this);
            }
        }

        private void OnDestroy()
        {
            if (GameStateRecorder.Instance != null)
            {
                GameStateRecorder.Instance.DeregisterRecorder(this);
            }
        }

        public void Reset()
        {
            trafficGroupWasVisitRecorded = false;
        }

        public void InitObject(float bufferLengthSeconds)
        {
            BufferLengthSeconds = bufferLengthSeconds;
            trafficGroupTriggerState = new TrafficGroupTriggerState();
        }

        public void StartRewind(float time)
        {
            RecordFrame(time);
        }

        public void StopRewind(float time)
        {
            // If the rewind ended before the visit, the flag is cleared so that the next visit is
            // recorded with its new time.
            if (!trafficGroupTrigger.wasVisited && trafficGroupWasVisitRecorded)
            {
                trafficGroupWasVisitRecorded = false;
            }
        }

        public void RecordFrame(float time)
        {
            if (trafficGroupTrigger != null && !trafficGroupWasVisitRecorded && trafficGroupTrigger.wasVisited)
            {
                trafficGroupTriggerState.wasVisitedChangeTime = time;
                trafficGroupWasVisitRecorded = true;
            }
        }

        public void SetFrame(float time)
        {
            if (trafficGroupWasVisitRecorded)
            {
                // E.g. with a visit stored at 12 s, setting 10 s clears wasVisited and setting 15
                // s sets it again.
                if (!trafficGroupTrigger.wasVisited && time >= trafficGroupTriggerState.wasVisitedChangeTime)
                {
                    trafficGroupTrigger.wasVisited = true;
                }
                else if (trafficGroupTrigger.wasVisited && time < trafficGroupTriggerState.wasVisitedChangeTime)
                {
                    trafficGroupTrigger.wasVisited = false;
                }
            }
        }
    }
}
