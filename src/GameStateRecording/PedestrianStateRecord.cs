using System;
using UnityEngine;

namespace GameStateRecording
{
    /// <summary>
    /// One sampled pedestrian pose, kept as floats so the record can be serialized.
    /// </summary>
    [Serializable]
    public class PedestrianStateRecord : IFrameRecord
    {
        public float positionX, positionY, positionZ;
        public float rotationX, rotationY, rotationZ, rotationW;

        public float FrameTime { get; set; }

        public void SetRecordValue(float time, Vector3 position, Quaternion rotation)
        {
            FrameTime = time;
            positionX = position.x;
            positionY = position.y;
            positionZ = position.z;
            rotationX = rotation.x;
            rotationY = rotation.y;
            rotationZ = rotation.z;
            rotationW = rotation.w;
        }
    }
}
