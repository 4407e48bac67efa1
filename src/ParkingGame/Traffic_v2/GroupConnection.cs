using System;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// A way from a group's end to another group. curvePoint is relative to the leaving group's
    /// position.
    /// </summary>
    [Serializable]
    public class GroupConnection
    {
        public TrafficLineGroup group;
        public TransitionPointType transitionType;
        public Vector3 curvePoint;
    }
}
