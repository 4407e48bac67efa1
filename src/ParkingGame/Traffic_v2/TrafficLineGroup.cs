using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// A line of points walked by cars or pedestrians, with the groups it leads to.
    /// </summary>
    public class TrafficLineGroup : MonoBehaviour
    {
        public List<TrafficPointData> points = new List<TrafficPointData>();

        public List<GroupConnection> NextGroups = new List<GroupConnection>();

        /// <summary>
        /// The crossing whose stop line ends this group, if any.
        /// </summary>
        public TrafficCrossing crossing;

        public PointType pointType;

        /// <summary>
        /// The crossroad side this group meets the crossing at.
        /// </summary>
        public CrossroadSide incomingSide;

        public bool stopSign;

        /// <summary>
        /// Kept only for optional routes; pedestrians do not spawn on it.
        /// </summary>
        public bool CachedForOptional;

        /// <summary>
        /// Fixed routes stop before it and pedestrians do not spawn on it.
        /// </summary>
        public bool Disabled;

        /// <summary>
        /// Cars and pedestrians currently on the group.
        /// </summary>
        public int ObjectsOnGroup { get; set; }
    }
}
