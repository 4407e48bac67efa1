/*
 * Button that cycles the camera through a list of views, each a camera type plus a relative
 * position; the position is applied only for the Car type. A counter indexes the list and wraps to
 * zero. An init flag records whether the current view has already been taken by a press or left by
 * moving the free camera. Loading a vehicle resets to the first view, and ChangeCamera jumps to
 * the view with a given position. Presses and ChangeCamera both raise OnToggled.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using System;
using System.Collections.Generic;
using UnityEngine;
using CameraType = ParkingGame.Cameras.CameraType;

/// <summary>
/// Toggles camera types and positions
/// </summary>
public class ToggleView : ButtonCommand
{
    /// <summary>
    /// Data container for a camera view settings.
    /// </summary>
    [System.Serializable]
    public struct ViewType
    {
        public CameraType cameraType;
        public RelativeCameraPosition cameraPosition;

        public ViewType(CameraType cameraType, RelativeCameraPosition cameraPosition)
        {
            this.cameraType = cameraType;
            this.cameraPosition = cameraPosition;
        }
    }

    /// <summary>
    /// Called when the camera view is toggled.
    /// </summary>
    public event Action<CameraType> OnToggled;

    public CameraType defaultCamera;

    /// <summary>
    /// False after a vehicle load or ChangeCamera; a press or a free-camera move sets it true.
    /// </summary>
    private bool init = false;
    public List<ViewType> views;
    private int counter = 0;

    protected override void Awake()
    {
        base.Awake();

        GameManager.Instance.VehicleLoaded += OnVehicleLoaded;
        CameraFreeMove.Instance.CameraMoved += CameraFreeMove_Instance_CameraMoved;
    }

	protected override void OnDestroy()
	{
		base.OnDestroy ();

        if (GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= OnVehicleLoaded;
        }

        if (CameraFreeMove.Instance != null)
        { 
            CameraFreeMove.Instance.CameraMoved -= CameraFreeMove_Instance_CameraMoved;
        }
	}

    private void OnVehicleLoaded()
    {
        init = false;
        counter = 0;

        // The view list must be non-empty here, because the first view is read without a count
        // check.
        CameraSettingsManager.Instance.ChangeCameraType(views[counter].cameraType);

        if (views[counter].cameraType == CameraType.Car)
        {
            // The position is set now only when no intro animation will run: there is no intro
            // instance, the intro says not to show, or the level disables it.
            if (ParkingGame.IntroCameraAnimation.IntroCameraAnimations.Instance == null || ParkingGame.IntroCameraAnimation.IntroCameraAnimations.Instance != null && !ParkingGame.IntroCameraAnimation.IntroCameraAnimations.Instance.ShouldShowIntro || (GameManager.Instance.CurrentLevelSettings != null && !GameManager.Instance.CurrentLevelSettings.EnableIntroCameraAnim))
            {
                CameraSettingsManager.Instance.SetCameraPosition(views[counter].cameraPosition);
            }
        }
    }

    private void CameraFreeMove_Instance_CameraMoved()
    {
        init = true;
    }

    public void ChangeCamera(CameraType cameraType, RelativeCameraPosition cameraPosition)
    {
        // The loop has no break, so with duplicate positions the last match wins. With no match,
        // counter keeps its old value, and the camera type argument is not used for matching.
        for (int i = 0; i < views.Count; i++)
        {
            if (views[i].cameraPosition == cameraPosition)
            {
                counter = i;
            }
        }

        init = false;
        CameraSettingsManager.Instance.ChangeCameraType(views[counter].cameraType);
        if (views[counter].cameraType == CameraType.Car)
        {
            CameraSettingsManager.Instance.SetCameraPosition(views[counter].cameraPosition);
        }
        if (OnToggled != null)
        {
            OnToggled(views[counter].cameraType);
        }
    }

    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);

        if (views.Count == 0)
        {
            return;
        }
       
        // The counter advances unless init is true and the camera is in a non-Cabin Free position.
        // For example, after the user drags the free camera, a press restores the current view
        // instead of skipping to the next.
        if ((init == false) || ((CameraSettingsManager.Instance.CurrentCameraPosition != RelativeCameraPosition.Free) || (CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)))
        {
            counter++;
        }

        init = true;

        // This wraps the counter: with three views, counter 2 becomes 3 and then 0.
        if (counter >= views.Count)
        {
            counter = 0;
        }

        CameraSettingsManager.Instance.ChangeCameraType(views[counter].cameraType);

        if (views[counter].cameraType == CameraType.Car)
        {
            CameraSettingsManager.Instance.SetCameraPosition(views[counter].cameraPosition);
        }

        if (OnToggled != null)
        {
            OnToggled(views[counter].cameraType);
        }
    }
}
