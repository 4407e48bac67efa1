using UnityEngine;

/// <summary>
/// Destroys this gameobject on Start, rendering its camera once first if it has one.
/// </summary>
public class DestroyOnLoad : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Camera cam = GetComponent<Camera>();
        if(cam != null)
        {
            // Renders one frame to the camera's target before the object is destroyed.
            cam.Render();
        }
        DestroyImmediate(gameObject);
    }
	
}
