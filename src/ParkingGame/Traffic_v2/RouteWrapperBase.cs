/*
 * Base component for a traffic car's route logic, needing a TrafficCarBehaviour on the same
 * object, which Awake caches. It holds the crossroad state that subclasses share: the index of the
 * chosen next group, where -1 means none, the crossing last entered and the position along the
 * route's group list. Virtual queries return null, false or 0 until a subclass overrides them, and
 * the abstract members must all be supplied.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ParkingGame.Traffic_v2 {
    [RequireComponent (typeof (TrafficCarBehaviour))]
    public abstract class RouteWrapperBase : MonoBehaviour {
        [HideInInspector]
        public int nextCrossroadDirection = -1;

        public TrafficCrossing lastCrossing = null;

        [HideInInspector]
        public int currentGroupOnPath;

        protected TrafficCarBehaviour car;

        public GameObject currentGroupObject;

        protected virtual void Awake () {
            car = GetComponent<TrafficCarBehaviour> ();
        }

        public virtual List<GroupConnection> GetNextGroups () {
            return null;
        }

        public virtual bool HasNextGroup () {
            return false;
        }

        public virtual bool HasGreenLight () {
            return false;
        }

        public virtual int GetNextCrossroadDirection (List<GroupConnection> list) {
            return 0;
        }

        public void RemoveFromCrossroad (TrafficCrossing crossing) {
            // The car is released only from the crossing it last entered and only while it reports
            // being on the crossroad; afterwards the chosen direction and the turn direction are
            // cleared.
            if (lastCrossing != null && lastCrossing == crossing && car.OnCrossroad) {
                nextCrossroadDirection = -1;
                car.CarTurnDirection = Direction.None;
                lastCrossing.RemoveCarFromCrossRoad (car);
                lastCrossing = null;
            }
        }

        public abstract TrafficPointData GetCurrentPoint ();

        public abstract TrafficPointData GetNextPoint ();

        public abstract void InitRoute (TrafficPointData pointData, TrafficLineGroup currentGroup = null);

        public abstract bool HasNextPoint ();

        public abstract void NoticeRoadEnd ();

        public abstract void OnDisableVehicle ();

        public abstract void SetTriggeredStartEvent ();

        public abstract Direction GetCrossroadDirection (CrossroadSide nextSide);
    }
}
