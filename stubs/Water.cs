namespace UnityStandardAssets.Water
{
    using UnityEngine;

    /// <summary>
    /// Stands in for the standard assets' water renderer: keeps the settings scripts give it, renders nothing.
    /// </summary>
    public class Water : MonoBehaviour
    {
        public enum WaterMode
        {
            Simple = 0,
            Reflective = 1,
            Refractive = 2,
        }

        public WaterMode waterMode = WaterMode.Refractive;
        public int textureSize = 256;
    }
}
