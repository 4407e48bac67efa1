using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Shows its object by growing it from zero to its start scale over duration, and hides it
    /// by shrinking it back.
    /// </summary>
    public class GameObjectAnimation : MonoBehaviour
    {
        /// <summary>
        /// Seconds from hidden to fully shown.
        /// </summary>
        public float duration = 0.5f;

        private Vector3 startScale = Vector3.one;

        /// <summary>
        /// 0 hidden, 1 shown.
        /// </summary>
        private float progress = 1f;

        /// <summary>
        /// 1 while showing, -1 while hiding, 0 when still.
        /// </summary>
        private float direction;

        /// <summary>
        /// Takes the object's current scale as the shown scale.
        /// </summary>
        public void InitStartValues()
        {
            startScale = transform.localScale;
        }

        /// <summary>
        /// Stops and hides the object at once.
        /// </summary>
        public void Rewind()
        {
            direction = 0;
            progress = 0;
            transform.localScale = Vector3.zero;
        }

        public void Play()
        {
            direction = 1;
        }

        public void PlayReverse()
        {
            direction = -1;
        }

        private void Update()
        {
            if (direction == 0)
            {
                return;
            }
            progress = Mathf.Clamp01(progress + direction * Time.deltaTime / duration);
            transform.localScale = startScale * progress;
            if (progress == 0 || progress == 1)
            {
                direction = 0;
            }
        }
    }
}
