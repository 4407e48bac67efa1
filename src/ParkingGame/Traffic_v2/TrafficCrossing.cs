using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// A crossroad with traffic lights. North and South share one phase, West and East the other:
    /// green for greenTime, yellow for yellowTime, then the other pair's turn.
    /// </summary>
    public class TrafficCrossing : MonoBehaviour
    {
        public bool AllwaysGreen;

        public PavementConnectionType pavementConnectionType;

        public float greenTime = 10f;
        public float yellowTime = 2f;

        /// <summary>
        /// A TrafficLightsState per CrossroadSide.
        /// </summary>
        [HideInInspector]
        public int[] lightsStates = new int[4];

        private int _phase;
        private float _phaseTime;

        private void Awake()
        {
            SetLights();
        }

        private void Update()
        {
            _phaseTime += Time.deltaTime;
            float length = _phase % 2 == 0 ? greenTime : yellowTime;
            if (_phaseTime >= length)
            {
                _phaseTime -= length;
                _phase = (_phase + 1) % 4;
                SetLights();
            }
        }

        private void SetLights()
        {
            // Phases: 0 green and 1 yellow for sides 0 and 2, 2 green and 3 yellow for 1 and 3.
            for (int side = 0; side < 4; side++)
            {
                TrafficLightsState state = side % 2 != _phase / 2 ? TrafficLightsState.Red :
                    _phase % 2 == 0 ? TrafficLightsState.Green : TrafficLightsState.Yellow;
                lightsStates[side] = (int)state;
            }
        }

        /// <summary>
        /// On green for the group's side the car goes on the crossroad; otherwise it waits.
        /// </summary>
        public bool IsCrossroadFree(TrafficLineGroup group, TrafficCarBehaviour car)
        {
            if (AllwaysGreen || lightsStates[(int)group.incomingSide] == (int)TrafficLightsState.Green)
            {
                car.WaitingOnCrossroad = false;
                car.OnCrossroad = true;
                return true;
            }
            car.WaitingOnCrossroad = true;
            return false;
        }

        public void RemoveCarFromCrossRoad(TrafficCarBehaviour car)
        {
            car.OnCrossroad = false;
        }

        public void RemoveCarFromWaiting(TrafficCarBehaviour car)
        {
            car.WaitingOnCrossroad = false;
        }
    }
}
