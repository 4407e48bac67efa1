using System;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// A transform's world position, local scale and local rotation (Euler) kept in floats, so
    /// it can be saved with the binary serializer.
    /// </summary>
    [Serializable]
    public class TransformValue
    {
        private float positionX, positionY, positionZ;
        private float scaleX, scaleY, scaleZ;
        private float rotationX, rotationY, rotationZ;

        public TransformValue(Transform transform)
        {
            Position = transform.position;
            Scale = transform.localScale;
            Rotation = transform.localRotation.eulerAngles;
        }

        public Vector3 Position
        {
            get { return new Vector3(positionX, positionY, positionZ); }
            set { positionX = value.x; positionY = value.y; positionZ = value.z; }
        }

        public Vector3 Scale
        {
            get { return new Vector3(scaleX, scaleY, scaleZ); }
            set { scaleX = value.x; scaleY = value.y; scaleZ = value.z; }
        }

        public Vector3 Rotation
        {
            get { return new Vector3(rotationX, rotationY, rotationZ); }
            set { rotationX = value.x; rotationY = value.y; rotationZ = value.z; }
        }
    }
}
