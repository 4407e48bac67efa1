using UnityEngine;

/// <summary>
/// register minimap camera
/// and set its aspect ratio
/// </summary>
public class RegisterMinimapCamera : MonoBehaviour
{
    private Camera camera;

    private void Awake()
    {
        camera = GetComponent<Camera>();
        // The aspect is fixed at 4:3 whatever the screen shape, so the minimap image keeps its
        // proportions.
        camera.aspect = 4.0f / 3.0f;
        Minimap.minmapCamera = GetComponent<Camera>();
    }

    private void OnDestroy()
    {
        // The static reference is cleared so Minimap never keeps a destroyed camera.
        Minimap.minmapCamera = null;
    }
}
