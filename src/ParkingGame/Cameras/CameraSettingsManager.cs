using System;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Cameras
{
    /// <summary>
    /// Switches between the player's cameras (one camera object per type) and keeps the car camera
    /// at the chosen position around the vehicle.
    /// </summary>
    public class CameraSettingsManager : MonoBehaviour
    {
        /// <summary>
        /// Where the car camera sits for one relative position, in the vehicle's local space.
        /// </summary>
        [Serializable]
        public struct PositionOffset
        {
            public RelativeCameraPosition position;
            public Vector3 offset;
        }

        public static CameraSettingsManager Instance { get; private set; }

        /// <summary>
        /// The camera of CameraType.Car.
        /// </summary>
        public Camera CarCamera;

        /// <summary>
        /// The camera of CameraType.Cabin.
        /// </summary>
        public Camera CabinCamera;

        public List<PositionOffset> positionOffsets = new List<PositionOffset>();

        public CameraType CurrentCamType { get; private set; }

        public RelativeCameraPosition CurrentCameraPosition { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Activates the camera of the given type and deactivates the other.
        /// </summary>
        public void ChangeCameraType(CameraType cameraType)
        {
            CurrentCamType = cameraType;
            CarCamera.gameObject.SetActive(cameraType == CameraType.Car);
            CabinCamera.gameObject.SetActive(cameraType == CameraType.Cabin);
        }

        public void SetCameraPosition(RelativeCameraPosition position)
        {
            CurrentCameraPosition = position;
        }

        private void LateUpdate()
        {
            // The car camera follows the vehicle at its position's offset, looking at it. A Free
            // camera has no offset and stays where the player moved it.
            Vehicle vehicle = GameManager.Instance != null ? GameManager.Instance.Vehicle : null;
            if (CurrentCamType != CameraType.Car || vehicle == null)
            {
                return;
            }

            foreach (PositionOffset positionOffset in positionOffsets)
            {
                if (positionOffset.position == CurrentCameraPosition)
                {
                    Transform cameraTransform = CarCamera.transform;
                    cameraTransform.position = vehicle.transform.TransformPoint(positionOffset.offset);
                    cameraTransform.rotation = Quaternion.LookRotation(vehicle.transform.position - cameraTransform.position);
                }
            }
        }
    }
}
