using System;
using UnityEngine;

namespace ParkingGame.Cameras
{
    /// <summary>
    /// Lets the player move the car camera freely; a move leaves the camera position Free.
    /// </summary>
    public class CameraFreeMove : MonoBehaviour
    {
        public static CameraFreeMove Instance { get; private set; }

        /// <summary>
        /// Raised after each move of the camera by the player.
        /// </summary>
        public event Action CameraMoved;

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
        /// The player's drag, as the input passes it: moves the car camera by delta (world space).
        /// </summary>
        public void Move(Vector3 delta)
        {
            CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Free);
            CameraSettingsManager.Instance.CarCamera.transform.position += delta;
            if (CameraMoved != null)
            {
                CameraMoved();
            }
        }
    }
}
