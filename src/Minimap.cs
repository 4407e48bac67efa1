using System;
using UnityEngine;

/// <summary>
/// The level's minimap: shows its map object while the map is enabled and marks areas on it.
/// </summary>
public class Minimap : MonoBehaviour
{
    /// <summary>
    /// Camera that renders the map, set by RegisterMinimapCamera.
    /// </summary>
    public static Camera minmapCamera;

    public static bool isMapEnabled = true;

    /// <summary>
    /// Raised once the minimap is ready (at its Start).
    /// </summary>
    public static event Action minimapInitialized;

    public static Minimap Instance { get; private set; }

    /// <summary>
    /// The map shown on screen.
    /// </summary>
    public GameObject map;

    /// <summary>
    /// Marker placed on a highlighted area.
    /// </summary>
    public GameObject highlight;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        minimapInitialized?.Invoke();
    }

    private void Update()
    {
        map.SetActive(isMapEnabled);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Shows the highlight marker at the given world position.
    /// </summary>
    public void HighlightAreaOnMap(Vector3 position)
    {
        highlight.transform.position = position;
        highlight.SetActive(true);
    }
}
