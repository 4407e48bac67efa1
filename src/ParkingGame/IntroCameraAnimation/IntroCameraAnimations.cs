using UnityEngine;

namespace ParkingGame.IntroCameraAnimation
{
    /// <summary>
    /// The camera fly-around shown when a level starts. While it will show, the camera views
    /// leave the car camera's position to it.
    /// </summary>
    public class IntroCameraAnimations : MonoBehaviour
    {
        public static IntroCameraAnimations Instance { get; private set; }

        /// <summary>
        /// Whether the intro is to be shown on level start.
        /// </summary>
        public bool ShouldShowIntro = true;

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
    }
}
