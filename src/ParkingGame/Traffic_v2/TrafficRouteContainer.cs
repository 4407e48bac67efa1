using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Holds the level's routes; the traffic line groups are its children.
    /// </summary>
    public class TrafficRouteContainer : MonoBehaviour
    {
        public List<TrafficRoute> routes = new List<TrafficRoute>();

        /// <summary>
        /// Fills the list with the child groups and caches each point's ids and global pose.
        /// </summary>
        public void CacheRoutes(List<TrafficLineGroup> groups)
        {
            groups.Clear();
            groups.AddRange(GetComponentsInChildren<TrafficLineGroup>());
            for (int g = 0; g < groups.Count; g++)
            {
                Transform groupTransform = groups[g].transform;
                for (int p = 0; p < groups[g].points.Count; p++)
                {
                    TrafficPointData point = groups[g].points[p];
                    point.groupId = g;
                    point.pointId = p;
                    point.cachedGlobalPosition = groupTransform.TransformPoint(point.position);
                    point.cachedGlobalRotation = (groupTransform.rotation * Quaternion.Euler(point.rotation)).eulerAngles;
                }
            }
        }
    }
}
