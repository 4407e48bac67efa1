/*
 * Follows a traffic car through the points of TrafficLineGroups and moves it to a connected group
 * when the points run out. A route starts from a spawn point and a TrafficRoute, and InitRoute
 * moves the car's ObjectsOnGroup count from its old group to the new one. GetNextPoint advances
 * inside the group, or switches group once HasNextGroup holds and a direction has been chosen,
 * handing the crossing to the new group's first point and returning a curved transition point when
 * the connection asks for one. GetNextCrossroadDirection chooses that direction, the least
 * occupied group on random routes or the route's listed group otherwise, and HasGreenLight
 * combines the stop-sign pause with admission to the crossing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ParkingGame.Levels;

namespace ParkingGame.Traffic_v2 {
    public class RouteWrapperTraffic_v2 : RouteWrapperBase {

        private TrafficRoute _startingTrafficRoute;
        public TrafficRoute StartingTrafficRoute { get { return _startingTrafficRoute; } set { _startingTrafficRoute = value; } }

        private SpawnPoint _startingSpawnPoint;
        public SpawnPoint StartingSpawnPoint { get { return _startingSpawnPoint; } set { _startingSpawnPoint = value; } }

        public TrafficLineGroup currentGroup = null;

        private int _currentPointID;

        public event Action<TrafficCarBehaviour, TrafficRoute, SpawnPoint> onPathEnd;

        public void InitRoute (SpawnPoint spawnPoint, TrafficRoute trafficRoute) {
            _startingTrafficRoute = trafficRoute;
            _startingSpawnPoint = spawnPoint;
            // The spawn point's PointId indexes the points of the route's first group.
            InitRoute (trafficRoute.groups [0].points [spawnPoint.PointId]);
        }

        public override void InitRoute (TrafficPointData pointData, TrafficLineGroup currentGroup = null) {
            _currentPointID = pointData.pointId;
            // The old group is decremented only while its count is positive, so initializing again
            // cannot drive it below zero.
            if (this.currentGroup != null && this.currentGroup.ObjectsOnGroup > 0) {
                this.currentGroup.ObjectsOnGroup--;
            }
            if (currentGroup == null) {
                this.currentGroup = TrafficManager.Instance.trafficGroups [pointData.groupId];
            } else {
                this.currentGroup = currentGroup;
            }
            // From here the count includes this car, and GetNextPoint moves it along as the car
            // changes group.
            this.currentGroup.ObjectsOnGroup++;
            currentGroupObject = this.currentGroup.gameObject;
        }

        public override TrafficPointData GetCurrentPoint () {
            return currentGroup != null ? currentGroup.points [_currentPointID] : null;
        }

        /// <summary>
        /// Each call consumes a point. A group switch needs nextCrossroadDirection to be chosen
        /// beforehand; without it the method returns null at the end of a group.
        /// </summary>
        public override TrafficPointData GetNextPoint () {
            if (HasNextPoint ()) {
                _currentPointID++;
                return currentGroup.points [_currentPointID];
            } else if (HasNextGroup () && nextCrossroadDirection >= 0) {
                GroupConnection gpair = currentGroup.NextGroups [nextCrossroadDirection];
                Vector3 oldPos = currentGroup.transform.position;
                TrafficCrossing tc = currentGroup.crossing;
                // Clamped at zero so the count of the group being left never goes negative.
                currentGroup.ObjectsOnGroup = Mathf.Max (0, currentGroup.ObjectsOnGroup - 1);
                // GetNextGroup reads nextCrossroadDirection, so it must run before that field is
                // reset a few lines below.
                currentGroup = GetNextGroup ();
                currentGroupObject = currentGroup.gameObject;
                currentGroup.ObjectsOnGroup++;
                nextCrossroadDirection = -1;
                currentGroupOnPath++;
                _currentPointID = 0;
                // Makes HasGreenLight stop once if the new group carries a stop sign.
                car.CheckForSign = true;
                TrafficPointData nextPoint = currentGroup.points [_currentPointID];
                // The newGroup flag and the crossing of the group being left are written onto the
                // point object stored in the new group.
                nextPoint.newGroup = true;
                nextPoint.crossing = tc;
                if (gpair.transitionType == TransitionPointType.TransitionPoint) {
                    return nextPoint;
                } else {
                    // For curved connections a new point is built from the first point's data with
                    // gpair.curvePoint shifted by the old group's position, while the cached
                    // global position and rotation still match the real first point.
                    return new TrafficPointData (nextPoint.position, nextPoint.rotation, gpair.curvePoint + oldPos) {
                        cachedGlobalPosition = nextPoint.cachedGlobalPosition,
                        cachedGlobalRotation = nextPoint.cachedGlobalRotation,
                        newGroup = true,
                        crossing = tc
                    };
                }
            }
            return null;
        }

        public TrafficLineGroup GetNextGroup () {
            // Returns null when no direction is chosen or the chosen index is outside the current
            // group's connections.
            return currentGroup != null && nextCrossroadDirection != -1 && currentGroup.NextGroups.Count > nextCrossroadDirection ?
                currentGroup.NextGroups [nextCrossroadDirection].group : null;
        }

        public TrafficLineGroup GetCurrentGroup () {
            return currentGroup;
        }

        public override List<GroupConnection> GetNextGroups () {
            return currentGroup != null ? currentGroup.NextGroups : null;
        }

        public override bool HasNextPoint () {
            return currentGroup != null && currentGroup.points.Count > _currentPointID + 1;
        }

        public override bool HasNextGroup () {
            if (_startingTrafficRoute == null) {
                Debug.LogError ("WTF _startingTrafficRoute is null", this);
                return false;
            }
            // Random routes continue wherever the group has connections. Fixed routes also need a
            // following entry in the route's group list that is not Disabled: with three groups
            // and currentGroupOnPath at 1, groups[2] is checked, and at 2 the result is false.
            return (_startingTrafficRoute.RouteType == TasksType.RandomRoute || (_startingTrafficRoute.groups.Count > currentGroupOnPath + 1 &&
                !_startingTrafficRoute.groups [currentGroupOnPath + 1].Disabled)) && currentGroup != null && currentGroup.NextGroups.Count > 0;
        }

        public override bool HasGreenLight () {
            if (nextCrossroadDirection == -1) {
                car.GetCrossRoadDirection (GetNextGroups ());
            }

            // The first check after entering a stop-sign group starts the sign wait and refuses
            // passage; later checks refuse while car.SignTime is below 0.5.
            if (currentGroup.stopSign && car.CheckForSign) {
                car.CheckForSign = false;
                car.Sign = true;
                car.SignTime = 0.0f;
                return false;
            }

            if (currentGroup.stopSign && car.Sign && car.SignTime < 0.5f) {
                return false;
            }

            // From here on the current group has a crossing, whose admission decides the result.
            if (currentGroup != null && currentGroup.crossing == null) {
                //Если группа не относиться к перекрестку - то возможно проезжать через нее.
                return true;
            }

            if (lastCrossing != null && lastCrossing != currentGroup.crossing) {
                //Стоит заметить что не все группы должны быть на перекрестке, обычно на перекрестке находиться 
                //только колечко стоп линии - так что удаляем машину когда она выезжает на эту область.
                lastCrossing.RemoveCarFromCrossRoad (car);
            }

            //Пробуем приехать на перекресток и получаем от него статус проезда.
            lastCrossing = currentGroup.crossing;
            return currentGroup.crossing.IsCrossroadFree (currentGroup, car);
        }

        public override int GetNextCrossroadDirection (List<GroupConnection> list) {
            if (_startingTrafficRoute.RouteType == TasksType.RandomRoute) {
                // Starts at 10, so a group holding more than 10 objects is never chosen. Equal
                // counts get a coin flip: with counts 3, 5 and 3 the first group is chosen, the
                // second is skipped and the third replaces the first half of the time. If no group
                // qualifies, the previous value is returned.
                int carAmount = 10;
                for (int i = 0; i < list.Count; i++) {
                    if (list [i].group.ObjectsOnGroup < carAmount || (list [i].group.ObjectsOnGroup == carAmount && UnityEngine.Random.Range (0, 2) == 0)) {
                        nextCrossroadDirection = i;
                        carAmount = list [i].group.ObjectsOnGroup;
                    }
                }
            } else {
                for (int i = 0; i < list.Count; i++) {
                    // A fixed route takes the connection leading to its next listed group; if none
                    // matches, the previous value stays.
                    if (list [i].group == _startingTrafficRoute.groups [currentGroupOnPath + 1]) {
                        nextCrossroadDirection = i;
                        break;
                    }
                }
            }
            return nextCrossroadDirection;
        }

        public void OnGroupTriggered (int id) {
            // The id indexes TrafficManager's route list, and only cars started on that route are
            // marked as triggered.
            if (currentGroup != null && _startingTrafficRoute == TrafficManager.Instance.trafficRoute.routes [id]) {
                car.Triggered = true;
            }
        }

        public override void NoticeRoadEnd () {
            if (onPathEnd != null) {
                onPathEnd (car, _startingTrafficRoute, _startingSpawnPoint);
            }
        }

        public override void OnDisableVehicle () {
            nextCrossroadDirection = -1;
            // Removes the handler that SetTriggeredStartEvent added, then releases the car from
            // the crossing it occupies or waits at.
            TrafficManager.Instance.GroupTriggered -= OnGroupTriggered;
            if (lastCrossing != null && car.OnCrossroad) {
                lastCrossing.RemoveCarFromCrossRoad (car);
            }
            if (lastCrossing != null && car.WaitingOnCrossroad) {
                lastCrossing.RemoveCarFromWaiting (car);
            }
        }

        public override void SetTriggeredStartEvent () {
            TrafficManager.Instance.GroupTriggered += OnGroupTriggered;
        }

        public override Direction GetCrossroadDirection (CrossroadSide nextSide) {
            int incommingSide = (int)currentGroup.incomingSide;
            // The four sides are numbered so that +2 is opposite, +1 to the right and +3 to the
            // left: with incoming side 1, side 3 is straight, 2 is right and 0 is left. The
            // incoming side itself logs an error and gives None.
            if ((incommingSide + 2) % 4 == (int)nextSide) {
                return Direction.Straight;
            } else if ((incommingSide + 1) % 4 == (int)nextSide) {
                return Direction.Right;
            } else if ((incommingSide + 3) % 4 == (int)nextSide) {
                return Direction.Left;
            }
            Debug.LogError ("Undefined direction", this);
            return Direction.None;
        }
    }
}
