using UnityEngine;

namespace ParkingGame.Gameplay
{
    /// <summary>
    /// The visible area of a waypoint: its scale is the area's size, its renderer takes the colour.
    /// </summary>
    public class ParticleWaypointVisual : MonoBehaviour
    {
        private Color color = Color.white;

        public Vector3 Size
        {
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                Renderer areaRenderer = GetComponent<Renderer>();
                if (areaRenderer != null)
                {
                    areaRenderer.material.color = value;
                }
            }
        }
    }
}
