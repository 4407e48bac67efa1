/*
 * Tests two menu buttons in fresh scenes. ToggleView steps the car and cabin cameras through a
 * list of views when pressed. PlayFreeRoam unlocks once enough vehicles are bought and launches
 * free roam with the selected garage vehicle. Each class builds its scene in the constructor,
 * which xUnit runs once per test, and drives the button with a press followed by a release.
 */
using System.Collections.Generic;
using Garage;
using IAP;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using CameraType = ParkingGame.Cameras.CameraType;

public class MenusToggleViewTests : SceneTest
{
    private readonly CameraSettingsManager cameras;
    private readonly ToggleView toggle;
    private readonly Button button;
    private readonly Vehicle car;

    public MenusToggleViewTests()
    {
        NewGameManager();
        cameras = new GameObject("Cameras").AddComponent<CameraSettingsManager>();
        cameras.CarCamera = new GameObject("CarCamera").AddComponent<Camera>();
        cameras.CabinCamera = new GameObject("CabinCamera").AddComponent<Camera>();
        // Only the Top position has an offset, (0, 5, -5), which the first test expects to be
        // added to the car's position.
        cameras.positionOffsets.Add(new CameraSettingsManager.PositionOffset { position = RelativeCameraPosition.Top, offset = new Vector3(0, 5, -5) });
        new GameObject("FreeMove").AddComponent<CameraFreeMove>();
        GameObject go = new GameObject("ToggleView");
        button = go.AddComponent<Button>();
        toggle = go.AddComponent<ToggleView>();
        toggle.views = new List<ToggleView.ViewType>
        {
            new ToggleView.ViewType(CameraType.Car, RelativeCameraPosition.Back),
            new ToggleView.ViewType(CameraType.Car, RelativeCameraPosition.Top),
            new ToggleView.ViewType(CameraType.Cabin, RelativeCameraPosition.Free),
        };
        car = new GameObject("Car").AddComponent<Vehicle>();
        // The car sits at (10, 0, 0), so the Top view is expected at (10, 5, -5).
        car.transform.position = new Vector3(10, 0, 0);
    }

    private void Click()
    {
        button.Press();
        button.Release();
    }

    private (CameraType, RelativeCameraPosition) View()
    {
        return (cameras.CurrentCamType, cameras.CurrentCameraPosition);
    }

    [Fact]
    public void PressAppliesTheNextViewAndVehicleLoadResetsToTheFirst()
    {
        // Two clicks move from the first view to the third, the cabin one.
        Click();
        Click();
        Assert.Equal(CameraType.Cabin, cameras.CurrentCamType);
        Assert.True(cameras.CabinCamera.gameObject.activeSelf);
        Assert.False(cameras.CarCamera.gameObject.activeSelf);

        // The load is expected to reset the toggle to the first view, so the next click moves to
        // Top.
        Frames(1); // the vehicle loads
        Assert.Equal((CameraType.Car, RelativeCameraPosition.Back), View());
        Assert.True(cameras.CarCamera.gameObject.activeSelf);
        Click();
        Frames(1);
        Assert.Equal((CameraType.Car, RelativeCameraPosition.Top), View());
        Assert.Equal(new Vector3(10, 5, -5), cameras.CarCamera.transform.position);
    }

    [Fact]
    public void PressAfterTheLastViewWrapsToTheFirst()
    {
        Click();
        Click();
        Click();
        Assert.Equal((CameraType.Car, RelativeCameraPosition.Back), View());
    }

    [Fact]
    public void PressAfterAFreeMoveReappliesTheView()
    {
        // A free move switches the position to Free; the next press is then expected to reapply
        // the first view instead of advancing.
        CameraFreeMove.Instance.Move(new Vector3(1, 0, 0));
        Assert.Equal(RelativeCameraPosition.Free, cameras.CurrentCameraPosition);
        Click();
        Assert.Equal((CameraType.Car, RelativeCameraPosition.Back), View());
        Click();
        Assert.Equal((CameraType.Car, RelativeCameraPosition.Top), View());
    }

    [Fact]
    public void ChangeCameraPicksTheViewByPosition()
    {
        List<CameraType> toggled = new List<CameraType>();
        toggle.OnToggled += toggled.Add;
        // ChangeCamera is expected to select the list entry matching the type and position, so the
        // next press goes to the cabin view, and OnToggled reports both changes.
        toggle.ChangeCamera(CameraType.Car, RelativeCameraPosition.Top);
        Assert.Equal((CameraType.Car, RelativeCameraPosition.Top), View());
        Click();
        Assert.Equal(new[] { CameraType.Car, CameraType.Cabin }, toggled);
    }
}

public class MenusPlayFreeRoamTests : SceneTest
{
    private readonly GarageVehiclesList garage;
    private readonly Button button;
    private readonly Label count;
    private readonly GameObject locked;
    private readonly GameObject unlocked;

    public MenusPlayFreeRoamTests()
    {
        // The store's paid state is reset, so each test starts with nothing bought.
        AppStore.ResetForTest();
        new GameObject("Store").AddComponent<StoreManager>();
        garage = new GameObject("Garage").AddComponent<GarageVehiclesList>();
        // Index 1 holds VEHICLE_3, which the first test launches; index 2 holds VEHICLE_9, which
        // the last test expects to stay unpaid.
        foreach (VehicleType v in new[] { VehicleType.VW_GOLF_MK3, VehicleType.VEHICLE_3, VehicleType.VEHICLE_9 })
        {
            garage.vehicles.Add(new GarageVehicle { vehicleType = v });
        }
        locked = new GameObject("Locked");
        unlocked = new GameObject("Unlocked");
        count = new GameObject("Count").AddComponent<Label>();
        GameObject go = new GameObject("PlayFreeRoam");
        button = go.AddComponent<Button>();
        PlayFreeRoam play = go.AddComponent<PlayFreeRoam>();
        play.stateLocked = locked;
        play.stateUnlocked = unlocked;
        play.remainingCount = count;
        // One frame lets PlayFreeRoam start and show its locked state and remaining count.
        Frames(1);
    }

    private static void Pay(int vehicles)
    {
        // Casts 1..vehicles to VehicleType and marks each mapped store product as paid.
        for (int v = 1; v <= vehicles; v++)
        {
            AppStore.MarkPaidForTest(StoreManager.ProductId(IAPStoreData.vehiclesToIAPsMap[(VehicleType)v]));
        }
    }

    private void Click()
    {
        button.Press();
        button.Release();
    }

    [Fact]
    public void PayingEnoughVehiclesUnlocksAndPressLaunchesTheGarageVehicle()
    {
        Pay(5);
        Assert.True(unlocked.activeSelf);
        Assert.False(locked.activeSelf);
        garage.currentIndex = 1;
        Click();
        LevelSettings settings = Settings.GameSettings.Instance.levelSettings;
        Assert.Equal(("FreeRoam", GameMode.Sandbox, VehicleType.VEHICLE_3), (settings.LevelName, settings.GameMode, settings.VehicleType));
        Assert.Equal(UnitySceneManager.GameSceneName, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WhileLockedShowsTheRemainingCountAndPressDoesNothing()
    {
        // Five purchases are needed: with none the count reads 5, and after two it reads 3.
        Assert.Equal("5", count.Text);
        Pay(2);
        Assert.Equal("3", count.Text);
        Assert.True(locked.activeSelf);
        Assert.False(unlocked.activeSelf);
        Click();
        // The level name is still level01, so the press launched nothing while the button was
        // locked.
        Assert.Equal("level01", Settings.GameSettings.Instance.levelSettings.LevelName);
    }

    [Fact]
    public void UnpaidGarageVehicleDoesNotLaunchButTheFreeOneDoes()
    {
        Pay(5);
        // After Pay(5), the vehicle at index 2 is expected to be unpaid, so the press does not
        // launch, while the one at index 0 launches without payment.
        garage.currentIndex = 2;
        Click();
        Assert.Equal("level01", Settings.GameSettings.Instance.levelSettings.LevelName);
        garage.currentIndex = 0;
        Click();
        Assert.Equal("FreeRoam", Settings.GameSettings.Instance.levelSettings.LevelName);
    }
}
