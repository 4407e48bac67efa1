using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Waypoints;
using ParkingGame.Levels;
using ParkingGame.Gameplay;

/// <summary>
/// An obstacle with an animated texture, which a waypoint can activate or deactivate.
/// </summary>
public class BlockingWall : Obstacle
{
    /// <summary>
    /// First animation color
    /// </summary>
    public Color animationColor1 = Color.black;

    /// <summary>
    /// Second animation color
    /// </summary>
    public Color animationColor2 = Color.green;

    /// <summary>
    /// Index of waypoint that will trigger activation/deactivation
    /// </summary>
    public int waypointIndex = -1;

    public AnimationType animType = AnimationType.None;

    private const float animationSpeed = 0.8f;

    /// <summary>
    /// The obstacles collider.
    /// </summary>
    private BoxCollider boxCollider;

    /// <summary>
    /// The obstacle material.
    /// </summary>
    private Material mat;
    
    /// <summary>
    /// Shared by all walls and keyed by shared material. Walls sharing a material run a single
    /// animation, started by whichever wall wakes first.
    /// </summary>
    private static Dictionary<Material, System.Collections.IEnumerator> activeAnims;

    /// <summary>
    /// Whether this wall started the animation of its material, so only it can stop it.
    /// </summary>
    private bool startedAnimation;
    /// <summary>
    /// If <c>true</c> is deactivated, when waypoint becomes visited, otherwise activated.
    /// </summary>
    public bool deActivateAfterWaypointVisited;

    /// <summary>
    /// Defines the different animations.
    /// </summary>
    public enum AnimationType
    {
        None,
        Pointing,
        Scaling
    }
    protected override void Awake()
    {
        base.Awake();
        boxCollider = GetComponent<BoxCollider>();
        // This is the shared material, so color and texture changes affect every renderer using
        // this material asset.
        mat = GetComponent<Renderer>().sharedMaterial;
        if (activeAnims == null)
        {
            activeAnims = new Dictionary<Material, IEnumerator>();
        }

        // Started in Awake, so animType comes from the inspector and is not read from element
        // parameters.
        PlayAnimation();
    }


    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        if (GameManager.Instance != null)
        {
            // Subscribes only if GameManager exists at Start. The wall then registers with its
            // waypoint on every restart and level load.
            GameManager.Instance.GameRestart += register;
            GameManager.Instance.LevelLoaded += register;
        }
    }

    /// <summary>
    /// Destroys this instance.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Resets the color for every user of the shared material.
        mat.color = Color.white;
        StopAnimation();
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameRestart -= register;
            GameManager.Instance.LevelLoaded -= register;
        }
    }

    /// <summary>
    /// Loads the collider and waypoint settings from the element parameters
    /// </summary>
    protected override void ElementParametersLoaded()
    {
        base.ElementParametersLoaded();
        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }
        // BoxSize and BoxOffset must be present as three-float arrays.
        float[] array = (float[])elementParameters["BoxSize"];
        boxCollider.size = new Vector3(array[0], array[1], array[2]);
        array = (float[])elementParameters["BoxOffset"];
        boxCollider.center = new Vector3(array[0], array[1], array[2]);

        // Load waypoint only state
        if (elementParameters.ContainsKey("deActivate")
            && elementParameters.ContainsKey("waypointIndex"))
        {
            // Both keys are needed, and if either is missing the inspector values are kept. The
            // values are unboxed, so they must be stored as bool and int.
            deActivateAfterWaypointVisited = (bool)elementParameters["deActivate"];
            waypointIndex = (int)elementParameters["waypointIndex"];
        }
    }

    /// <summary>
    /// Registers the obstacle for activation
    /// </summary>
    private void register()
    {
        // -1 means no waypoint. Any other index must exist in the waypoint list.
        if (waypointIndex != -1 && WaypointManager.Instance != null)
        {
            // False registers the wall with the waypoint for activation, true for deactivation.
            if (deActivateAfterWaypointVisited == false)
            {
                WaypointManager.Instance.Waypoints[waypointIndex].registerWallToActivate(gameObject);
            }
            else if (deActivateAfterWaypointVisited)
            {
                WaypointManager.Instance.Waypoints[waypointIndex].registerWallToDeactivate(gameObject);
            }
        }
    }

    /// <summary>
    /// Stores the collider and waypoint settings in the element parameters
    /// </summary>
    protected override void ElementParametersSaving()
    {
        base.ElementParametersSaving();
        if (elementParameters == null)
        {
            elementParameters = new Dictionary<object, object>();
        }
        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }
        elementParameters["BoxSize"] = new float[] { boxCollider.size.x, boxCollider.size.y, boxCollider.size.z };
        elementParameters["BoxOffset"] = new float[] { boxCollider.center.x, boxCollider.center.y, boxCollider.center.z };

        // Save waypoint only state
        elementParameters["deActivate"] = deActivateAfterWaypointVisited;
        elementParameters["waypointIndex"] = waypointIndex;
    }

    /// <summary>
    /// Play animation.
    /// </summary>
    private void PlayAnimation()
    {
        if (animType != AnimationType.None && !activeAnims.ContainsKey(mat))
        {
            activeAnims.Add(mat, Animate(animType, mat));
            StartCoroutine(activeAnims[mat]);
            startedAnimation = true;
        }
    }

    /// <summary>
    /// Stop animation.
    /// </summary>
    private void StopAnimation()
    {
        // The wall that started the animation restores the texture scale and offset on the shared
        // material, then drops it from the table so a later wall can start it again.
        if (startedAnimation && activeAnims.ContainsKey(mat))
        {
            mat.SetTextureScale("_MainTex", Vector2.one);
            mat.SetTextureOffset("_MainTex", Vector2.zero);
            StopCoroutine(activeAnims[mat]);
            activeAnims.Remove(mat);
        }
    }
    /// <summary>
    /// Animates the texures.
    /// </summary>
    /// <returns>The animate.</returns>
    /// <param name="type">Type.</param>
    /// <param name="material">Material.</param>
    private IEnumerator Animate(AnimationType type, Material material)
    {
        if (type == AnimationType.Pointing)
        {
            Vector2 offset = Vector2.zero;
            Color col1 = animationColor1;
            Color col2 = animationColor2;
            while (true)
            {
                // At 0.8 per second, the offset sweeps from 0 to -1 in 1.25 s.
                offset.x -= Time.deltaTime * animationSpeed;
                if (offset.x <= -1)
                {
                    offset.x = 0;
                    // Swapping colors at the wrap keeps the tint continuous. A cycle ends on col2,
                    // and the next one starts on that same color.
                    Color tmp = col1;
                    col1 = col2;
                    col2 = tmp;
                }
                material.SetTextureOffset("_MainTex", offset);
                material.SetColor("_TintColor", Color.Lerp(col1, col2, Mathf.Abs(offset.x)));
                yield return new WaitForEndOfFrame();
            }
        }
        else if (type == AnimationType.Scaling)
        {
            while (true)
            {
                Vector2 scale = Vector2.one;
                Vector2 offset = Vector2.zero;
                float sign = -1;
                while (true)
                {
                    // Scale bounces between about 0.75 and 1.25 at 0.8 per second, so each half
                    // swing takes about 0.625 s.
                    scale += Vector2.one * Time.deltaTime * animationSpeed * sign;
                    // The offset keeps the texture centred. For example, a scale of 1.2 gives an
                    // offset of -0.1.
                    offset = (Vector2.one - scale) / 2;
                    if (scale.x <= 0.75f)
                    {
                        sign = 1;
                    }
                    if (scale.x >= 1.25f)
                    {
                        sign = -1;
                    }
                    material.SetTextureScale("_MainTex", scale);
                    material.SetTextureOffset("_MainTex", offset);
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }
}
