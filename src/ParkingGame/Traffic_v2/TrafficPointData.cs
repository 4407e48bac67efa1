using System;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// One point of a traffic line group. position and rotation are local to the group;
    /// TrafficRouteContainer.CacheRoutes fills the cached fields.
    /// </summary>
    [Serializable]
    public class TrafficPointData
    {
        public Vector3 position;
        public Vector3 rotation;

        /// <summary>
        /// Global point the way here bends around; used only when hasCurve is set.
        /// </summary>
        public Vector3 curvePoint;
        public bool hasCurve;

        public Vector3 cachedGlobalPosition;
        /// <summary>
        /// Euler angles.
        /// </summary>
        public Vector3 cachedGlobalRotation;
        public int groupId;
        public int pointId;

        /// <summary>
        /// Set on the first point of a group a car has moved on to, with the crossing it left.
        /// </summary>
        public bool newGroup;
        public TrafficCrossing crossing;

        public TrafficPointData()
        {
        }

        /// <summary>
        /// A point reached along a curve bending around the global curvePoint.
        /// </summary>
        public TrafficPointData(Vector3 position, Vector3 rotation, Vector3 curvePoint)
        {
            this.position = position;
            this.rotation = rotation;
            this.curvePoint = curvePoint;
            hasCurve = true;
        }
    }
}
