using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Drives a traffic car along its route wrapper's points: at a group's end it asks for green
    /// and waits while refused; at the road's end it tells the wrapper.
    /// </summary>
    public class TrafficCarBehaviour : MonoBehaviour
    {
        public float speed = 8f;

        public bool OnCrossroad { get; set; }
        public bool WaitingOnCrossroad { get; set; }
        public Direction CarTurnDirection { get; set; }

        /// <summary>
        /// True until the car's first green-light check in a stop-sign group.
        /// </summary>
        public bool CheckForSign { get; set; } = true;

        /// <summary>
        /// Set while the car stands at a stop sign; SignTime then counts the seconds.
        /// </summary>
        public bool Sign { get; set; }
        public float SignTime { get; set; }

        /// <summary>
        /// False while a car on a triggered route waits for its trigger.
        /// </summary>
        public bool Triggered { get; set; } = true;

        private RouteWrapperBase _route;
        private TrafficPointData _target;
        private Vector3 _from;
        private float _curveProgress;

        /// <summary>
        /// Puts the car on its wrapper's current point; it drives from there once Triggered.
        /// </summary>
        public void PlaceOnRoute(bool waitForTrigger)
        {
            _route = GetComponent<RouteWrapperBase>();
            TrafficPointData start = _route.GetCurrentPoint();
            transform.SetPositionAndRotation(start.cachedGlobalPosition, Quaternion.Euler(start.cachedGlobalRotation));
            SetTarget(start);
            Triggered = !waitForTrigger;
            CheckForSign = true;
            Sign = false;
        }

        /// <summary>
        /// Picks the connection through the route wrapper and the turn it makes at a crossing.
        /// </summary>
        public void GetCrossRoadDirection(List<GroupConnection> list)
        {
            int index = _route.GetNextCrossroadDirection(list);
            TrafficLineGroup group = _route.currentGroupObject.GetComponent<TrafficLineGroup>();
            CarTurnDirection = index >= 0 && group.crossing != null ? _route.GetCrossroadDirection(list[index].group.incomingSide) : Direction.None;
        }

        private void Update()
        {
            if (_target == null || !Triggered)
            {
                return;
            }
            if (Sign)
            {
                SignTime += Time.deltaTime;
            }
            Vector3 goal = _target.cachedGlobalPosition;
            Vector3 oldPosition = transform.position;
            bool reached;
            if (_target.hasCurve)
            {
                // Quadratic Bezier from where the car left, bending around the curve point.
                float length = Vector3.Distance(_from, _target.curvePoint) + Vector3.Distance(_target.curvePoint, goal);
                _curveProgress = Mathf.Min(1f, _curveProgress + speed * Time.deltaTime / Mathf.Max(length, 0.01f));
                float t = _curveProgress;
                transform.position = (1 - t) * (1 - t) * _from + 2 * (1 - t) * t * _target.curvePoint + t * t * goal;
                reached = t >= 1f;
            }
            else
            {
                transform.position = Vector3.MoveTowards(oldPosition, goal, speed * Time.deltaTime);
                reached = transform.position == goal;
            }
            Vector3 moved = transform.position - oldPosition;
            if (moved.sqrMagnitude > 0.000001f)
            {
                transform.rotation = Quaternion.LookRotation(moved);
            }
            if (reached)
            {
                ReachedTarget();
            }
        }

        private void ReachedTarget()
        {
            if (_target.newGroup && _target.crossing != null)
            {
                _route.RemoveFromCrossroad(_target.crossing);
            }
            if (_route.HasNextPoint())
            {
                SetTarget(_route.GetNextPoint());
            }
            else if (!_route.HasNextGroup())
            {
                _route.NoticeRoadEnd();
            }
            else if (_route.HasGreenLight())
            {
                Sign = false;
                SetTarget(_route.GetNextPoint());
            }
        }

        private void SetTarget(TrafficPointData point)
        {
            _target = point;
            _from = transform.position;
            _curveProgress = 0f;
        }
    }
}
