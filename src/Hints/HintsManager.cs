using UnityEngine;

namespace Hints
{
    /// <summary>
    /// Holds the level's hint objects and shows one by its number.
    /// </summary>
    public class HintsManager : MonoBehaviour
    {
        public static HintsManager Instance { get; private set; }

        /// <summary>
        /// Hint objects, indexed by hint number.
        /// </summary>
        public GameObject[] hints;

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

        public void ShowHint(int number)
        {
            hints[number].SetActive(true);
        }
    }
}
