/*
 * Points arrows from the player vehicle toward its targets: one arrow follows the waypoints and
 * then the finish, and one points at each point of interest. On level load it picks a per-vehicle
 * offset entry and rebuilds the arrow list, reusing old arrow objects, then places the arrows on
 * the vehicle. LateUpdate turns each unvisited arrow toward its target, pitches it by camera
 * angle, scales it by distance and fades its color. Visit events retarget or retire arrows, and
 * the end-game animation hides them all.
 */
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using System.Collections.Generic;
using UnityEngine;

public class WaypointArrow : MonoBehaviour
{
    [System.Serializable]
    public class ArrowTarget
    {
        public Transform modelTransform;
        public Renderer modelRenderer;
        /// <summary>
        /// World position the arrow points at; HandlePOIVisited also uses it to find a POI's arrow
        /// by matching positions.
        /// </summary>
        public Vector3 targetPosition;
        public Color arrowColor;
        /// <summary>
        /// A visited arrow is skipped by LateUpdate and set to a fully transparent color.
        /// </summary>
        public bool isVisited;
    }

    [System.Serializable]
    public struct ArrowOffset
    {
        /// <summary>
        /// GetOffsetData picks the first entry whose car matches the level's vehicle type.
        /// </summary>
        public VehicleType car;
        /// <summary>
        /// Used as the model's local position when offsetOnModel is true, or rotated by the
        /// vehicle's rotation and added to its position otherwise.
        /// </summary>
        public Vector3 offset;
        /// <summary>
        /// Pitch in degrees at full alignment; LateUpdate scales it by a dot product between -1 and
        /// 1.
        /// </summary>
        public float arrowPitch;
        public bool disableArrows;
        public bool disableWaypointArrow;
        public bool disablePOIArrows;
        public bool disableFinishArrow;
    }

    public GameObject gameplayArrowPrefab;

    [Tooltip("Color of arrows when pointing on waypoint")]
    public Color waypointArrowColor;
    [Tooltip("Color of arrows when pointing on POI")]
    public Color poiArrowColor;
    [Tooltip("Color of arrows when pointing on finish")]
    public Color finishArrowColor;

    [Tooltip("Determines how fast arrows are rotated")]
    public float arrowLerpSpeed = 5;

    public Transform carCameraTransform;

    [Tooltip("Whether arrows should fade when neare target (requires transparency on shader)")]
    public bool fadeArrowBeforeTarget;
    [Tooltip("How far before target arrow will fade")]
    public float fadeDistance;

    [Tooltip("Distance from target when arrow is at max scale")]
    public float minScalingDistance;

    [Tooltip("Detarmines whether arrow pitching target is vehicle or arrow (does arrow pitch change depending on camera position according to car or arrow)")]
    public bool targetVehicleForArrowPitching;

    [Tooltip("Detarmines whether position and rotation offset should be applied in the world space or applied in arrow's model local space")]
    public bool offsetOnModel;

    [Tooltip("List of offsets for specific car. If specific car is not included then position and roataion offsets are set to 0")]
    public List<ArrowOffset> arrowOffsets = new List<ArrowOffset>();

    private ArrowOffset selectedArrowOffset;

    private List<ArrowTarget> arrows = new List<ArrowTarget>();

    /// <summary>
    /// Index in arrows of the arrow that follows waypoints and then the finish, or -1 when there is
    /// none.
    /// </summary>
    private int waypointArrowIndex = -1;

    private Transform vehicle;

    /// <summary>
    /// During Init, the number of old arrows still free for reuse; any left over at the end of Init
    /// are destroyed.
    /// </summary>
    int arrowsCount;

    /// <summary>
    /// Starts true, so LateUpdate does nothing until a level has loaded.
    /// </summary>
    bool arrowsHidden = true;

    bool hideFinishArrow;

    void Start()
    {
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        GameManager.Instance.EndGameAnimationStarted += HandleGameFinished;
        WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
        PointsOfInterestManager.Instance.PointOfInterestVisited += HandlePOIVisited;

        // Falls back to the car camera when none is assigned in the inspector.
        if (carCameraTransform == null)
        {
            carCameraTransform = ParkingGame.Cameras.CameraSettingsManager.Instance.CarCamera.transform;
        }
    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            GameManager.Instance.EndGameAnimationStarted -= HandleGameFinished;
        }
    }

    void HandleLevelLoaded()
    {
        GetOffsetData();

        // The finish arrow is suppressed when this vehicle disables it or when POIAvalable is
        // true.
        hideFinishArrow = selectedArrowOffset.disableFinishArrow || PointsOfInterestManager.Instance.POIAvalable;

        Init();

        vehicle = GameManager.Instance.Vehicle.transform;

        for (int i = 0; i < arrows.Count; i ++)
        {
            // Arrows start on the vehicle with its rotation and scale; LateUpdate moves and turns
            // them from there.
            arrows[i].modelTransform.position = vehicle.position;
            arrows[i].modelTransform.rotation = vehicle.rotation;
            arrows[i].modelTransform.localScale = vehicle.localScale;

            // With offsetOnModel, the offset goes on the renderer's transform. Otherwise that
            // transform is reset and LateUpdate applies the offset in vehicle space.
            if (offsetOnModel)
            {
                arrows[i].modelRenderer.transform.localPosition = selectedArrowOffset.offset;
            }
            else
            {
                arrows[i].modelRenderer.transform.localPosition = Vector3.zero;
                arrows[i].modelRenderer.transform.localRotation = Quaternion.identity;
            }
        }
    }

    void HandleGameFinished()
    {
        HideArrows(true);
    }

    void GetOffsetData()
    {
        // FindIndex gives -1 when no entry matches, which selects the zeroed defaults below.
        int index = arrowOffsets.FindIndex((x) => { return x.car == Settings.GameSettings.Instance.levelSettings.VehicleType; });

        if (index >= 0)
        {
            selectedArrowOffset = arrowOffsets[index];
        }
        else
        {
            selectedArrowOffset = new ArrowOffset();
            selectedArrowOffset.offset = Vector3.zero;
            selectedArrowOffset.arrowPitch = 0;
            selectedArrowOffset.disableArrows = false;
            selectedArrowOffset.disableWaypointArrow = false;
            selectedArrowOffset.disablePOIArrows = false;
            selectedArrowOffset.disableFinishArrow = false;
        }

        // Init reads this to skip creating arrows. With disableArrows, every old arrow is
        // destroyed and HideArrows(false) then runs on an empty list.
        arrowsHidden = selectedArrowOffset.disableArrows;
    }

    void Init()
    { 
        // Snapshot of the old arrows. TryReuseArrow hands them out from the front, and the
        // remainder at the back is destroyed below.
        arrowsCount = arrows.Count;

        if (!arrowsHidden)
        {
            if (!selectedArrowOffset.disableWaypointArrow)
            {
                if (WaypointManager.Instance.Count > 0)
                {
                    // The waypoint arrow starts on the first waypoint; its index is found by
                    // reference in the list.
                    waypointArrowIndex = arrows.IndexOf(TryReuseArrow(WaypointManager.Instance.Waypoints [0].transform.position, waypointArrowColor));
                }
                else if (!hideFinishArrow)
                {
                    // With no waypoints, the arrow points straight at the finish.
                    waypointArrowIndex = arrows.IndexOf(TryReuseArrow(GameManager.Instance.FinishMonitor.transform.position, finishArrowColor));
                }
                else
                {
                    waypointArrowIndex = -1;
                }
            }
            else
            {
                waypointArrowIndex = -1;
            }

            if (!selectedArrowOffset.disablePOIArrows)
            {
                // POI arrows keep no index; HandlePOIVisited finds them by target position.
                PointOfInterest[] points = PointsOfInterestManager.Instance.GetAllPoints();

                for (int i = 0; i < points.Length; i++)
                {
                    TryReuseArrow(points [i].transform.position, poiArrowColor);
                }
            }
        }
        else
        {
            // Every old arrow is destroyed below, the waypoint arrow too.
            waypointArrowIndex = -1;
        }

        // With four old arrows and two reused, indexes 0 and 1 are kept and arrowsCount is 2, so
        // this loop removes indexes 3 and then 2.
        if (arrowsCount > 0)
        {
            for(int i = 0; i < arrowsCount; i ++)
            {
                int index = arrows.Count - 1;
                ArrowTarget arrow = arrows[index];

                Destroy(arrow.modelTransform.gameObject);
                arrows.RemoveAt(index);
            }
        }
            
        // Shows every remaining arrow and clears arrowsHidden so LateUpdate starts running.
        HideArrows(false);
    }

    ArrowTarget TryReuseArrow(Vector3 target, Color color)
    {
        ArrowTarget arrowTarget;

        if (arrowsCount > 0)
        {
            // Reuses from the front: with Count 4 and arrowsCount 4 the index is 0, then with
            // arrowsCount 3 it is 1.
            int index = arrows.Count - arrowsCount;
            arrowTarget = arrows[index];

            arrowsCount--;
        }
        else
        {
            // New arrows are parented to this object and appended after the reused ones, so the
            // cleanup in Init never removes them.
            GameObject go = Instantiate(gameplayArrowPrefab, Vector3.zero, Quaternion.identity, transform);

            arrowTarget = new ArrowTarget();
            arrowTarget.modelTransform = go.transform;
            arrowTarget.modelRenderer = go.GetComponentInChildren<Renderer>();

            arrows.Add(arrowTarget);
        }

        arrowTarget.isVisited = false;

        arrowTarget.arrowColor = color;
        arrowTarget.modelRenderer.material.color = color;

        arrowTarget.targetPosition = target;

        return arrowTarget;
    }

    void HideArrows(bool hide)
    {
        arrowsHidden = hide;

        for (int i = 0; i < arrows.Count; i++)
        {
            if (hide)
            {
                arrows[i].modelRenderer.enabled = false;
            }
            else
            {
                arrows[i].modelRenderer.enabled = true;
            }
        }

    }

    void LateUpdate()
    {
        if (!arrowsHidden)
        {
            if (arrows.Count > 0)
            {
                if ((vehicle != null) && (carCameraTransform != null))
                {
                    // The lerp factor is deltaTime * arrowLerpSpeed per frame. With a 0.02 s
                    // frame and speed 5, each frame closes 10% of the remaining gap.
                    float deltaTime = Time.deltaTime;

                    Color color, lerpedColor;

                    Vector3 position;

                    // With offsetOnModel the root sits on the vehicle and the offset lives on the
                    // model; otherwise the offset follows the vehicle's rotation.
                    if (offsetOnModel)
                    {
                        position = vehicle.position;
                    }
                    else
                    {
                        position = vehicle.position + vehicle.rotation * selectedArrowOffset.offset;
                    }

                    for (int i = 0; i < arrows.Count; i ++)
                    {
                        if (!arrows [i].isVisited)
                        {
                            float distance = Vector3.Distance(arrows [i].targetPosition, vehicle.position);
                            color = arrows [i].arrowColor;

                            // With fading on, inside fadeDistance the target alpha is 0, and the
                            // arrow fades out over the next frames through the color lerp.
                            if (fadeArrowBeforeTarget && distance < fadeDistance)
                            {
                                color.a = 0;
                            }

                            // The lerp factor is deltaTime times arrowLerpSpeed, so speed 5 at
                            // 0.02 s per frame closes 10% of the color gap each frame.
                            lerpedColor = Color.Lerp(arrows [i].modelRenderer.material.color, color, deltaTime * arrowLerpSpeed);

                            Quaternion targetRotation = CalculateRotation(arrows [i].targetPosition, vehicle.position);

                            // The dot product is 1 when the chosen facing matches the camera's
                            // forward and -1 when opposite. For example, arrowPitch 20 at a
                            // 60-degree angle gives 0.5 and a pitch of 10 degrees. Without
                            // targetVehicleForArrowPitching, the arrow's reversed forward is used.
                            float dot = Vector3.Dot(targetVehicleForArrowPitching ? vehicle.forward.normalized : -arrows [i].modelTransform.forward.normalized, carCameraTransform.forward.normalized);

                            if (offsetOnModel)
                            {
                                arrows [i].modelRenderer.transform.localRotation = Quaternion.Euler(dot * selectedArrowOffset.arrowPitch, 0, 0);
                            }
                            else
                            {
                                targetRotation *= Quaternion.Euler(dot * selectedArrowOffset.arrowPitch, 0, 0);
                            }

                            // Scale is minScalingDistance / distance clamped to 0.5–1: with 10, it
                            // is 1 at 5 units, about 0.67 at 15, and 0.5 from 20 on. Zero distance
                            // gives infinity, which clamps to 1.
                            Vector3 arrowScale = Vector3.one * Mathf.Clamp(minScalingDistance / distance, 0.5f, 1);
                            // Position snaps to the vehicle each frame; only rotation is smoothed.
                            arrows [i].modelTransform.SetPositionAndRotation(position, Quaternion.Lerp(arrows [i].modelTransform.rotation, targetRotation, deltaTime * arrowLerpSpeed));
                            arrows [i].modelRenderer.transform.localScale = arrowScale;
                        }
                        else
                        {
                            // Visited arrows turn fully transparent at once, without the fade.
                            lerpedColor = Color.clear;
                        }
                        arrows [i].modelRenderer.material.color = lerpedColor;
                    }
                }
            }
        }
    }

    void HandleWaypointVisited(Waypoint waypoint, bool isVisited)
    {
        // Only the waypoint/finish arrow reacts; -1 means none was created.
        if (waypointArrowIndex >= 0 )
        {
            if (WaypointManager.Instance.VisitedAll)
            {
                // After the last waypoint, the arrow keeps the event's visited state when the
                // finish is hidden or missing; otherwise it retargets to the finish.
                if (hideFinishArrow || GameManager.Instance.FinishMonitor == null)
                {
                    arrows [waypointArrowIndex].isVisited = isVisited;
                }
                else
                {
                    arrows [waypointArrowIndex].targetPosition = GameManager.Instance.FinishMonitor.transform.position;
                    arrows [waypointArrowIndex].arrowColor = finishArrowColor;
                    arrows [waypointArrowIndex].isVisited = false;
                }
            }
            else
            {
                // While waypoints remain, the arrow moves on to the active waypoint and becomes
                // visible again.
                arrows [waypointArrowIndex].targetPosition = WaypointManager.Instance.ActiveWaypoint.transform.position;
                arrows [waypointArrowIndex].arrowColor = waypointArrowColor;
                arrows [waypointArrowIndex].isVisited = false;
            }
        }
    }

    void HandlePOIVisited(PointOfInterest poi)
    {
        // Matches against the position stored in Init, so a POI moved since the level loaded finds
        // no arrow and nothing changes.
        int index = arrows.FindIndex((x) => { return x.targetPosition == poi.transform.position; });

        if (index >= 0)
        {
            arrows [index].isVisited = poi.IsVisited;
        }
    }

    Quaternion CalculateRotation(Vector3 from, Vector3 to)
    {
        // Callers pass the target first, so this faces from the vehicle toward the target.
        Quaternion rotation = Quaternion.LookRotation(from - to);

        // rotation on X axis should be ignored
        Vector3 euler = rotation.eulerAngles;
        euler.x = 0;
        // Pitch then comes only from arrowPitch in LateUpdate, keeping arrows level otherwise.
        rotation.eulerAngles = euler;
        
        return rotation;
    }
}
