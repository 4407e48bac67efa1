/*
 * Drives a free-roam button that stays locked until enough vehicles are owned, then loads the
 * free-roam scene with the garage's current vehicle. The lock state is computed in Start and again
 * after each successful in-app purchase, comparing the count of purchased vehicles with a remote
 * threshold unless a remote flag forces the unlock. Awake writes level01 template settings into
 * the shared game settings, and a press overwrites them only when the button is unlocked and the
 * chosen vehicle is usable.
 */
using IAP;
using ParkingGame.Levels;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class PlayFreeRoam : MonoBehaviour
{
    private Button button;

    public GameObject stateUnlocked;

    public GameObject stateLocked;

    public Label remainingCount;

    private bool isLocked = true;

    private void Awake()
    {
        Settings.GameSettings.Instance.levelSettings.LevelName = "level01";
        Settings.GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
        Settings.GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
    }

    private void Start()
    {
        CheckVehiclesAndSetState();

        button = GetComponent<Button>();
        button.ButtonUp += LaunchFreeRoam;
        StoreManager.Instance.InAppPurchuaseSuccess += HandleInAppPurchaseSuccess;
    }

    private void OnDestroy()
    {
        if (button != null)
        {
            button.ButtonUp -= LaunchFreeRoam;
        }

        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.InAppPurchuaseSuccess -= HandleInAppPurchaseSuccess;
        }
    }

    private void HandleInAppPurchaseSuccess(string iap)
    {
        CheckVehiclesAndSetState();
    }

    private void CheckVehiclesAndSetState()
    {
        // The forced-unlock flag is read with false as its default value, and the threshold with
        // 5.
        if (!PluginManagerUtil.GetRemoteParamBool(RemoteParamName.FORCE_FREEROAM_UNLOCK, false))
        {
            int carsToUnlock = PluginManagerUtil.GetRemoteParameterInt(RemoteParamName.VEHICLE_COUNT_TO_UNLOCK_FREEROAM, 5);
            int unlockedCount = UnlockedVehicleCount();
            if (unlockedCount >= carsToUnlock)
            {
                SetState(true);
            }
            else
            {
                SetState(false);
                if (remainingCount != null)
                {
                    // For example, with 5 vehicles required and 3 owned, the label shows 2.
                    remainingCount.Text = (carsToUnlock - unlockedCount).ToString();
                }
            }
        }
        else
        {
            SetState(true);
        }
    }

    private int UnlockedVehicleCount()
    {
        IAPItemID iap;
        int unlockedCount = 0;
        // Counts vehicle type values 0 through 22; a type with no store item in the map counts as
        // locked.
        for(int v = 0; v < 23; v++)
        {
            if(CheckVehcileUnlocked((VehicleType)v, out iap))
            {
                unlockedCount++;
            }
        }
        return unlockedCount;
    }

    private bool CheckVehcileUnlocked(VehicleType v)
    {
        IAPItemID iap;
        return CheckVehcileUnlocked(v, out iap);
    }

    private bool CheckVehcileUnlocked(VehicleType v, out IAPItemID iap)
    {
        if (IAPStoreData.vehiclesToIAPsMap.TryGetValue(v, out iap))
        {
            return StoreManager.Instance.ItemOrDependenciesPurchaseCheck(iap);
        }
        return false;
    }


    private void SetState(bool state)
    {
        // isLocked is the inverse of state and is the gate checked in LaunchFreeRoam.
        isLocked = !state;
        stateLocked.SetActive(!state);
        stateUnlocked.SetActive(state);
    }

    private void LaunchFreeRoam(Button b)
    {
        if (!isLocked)
        {
            VehicleType v = Garage.GarageVehiclesList.Instance.CurrentGarageVehicle.vehicleType;
            // VW_GOLF_MK3 is usable without a purchase check; any other vehicle needs its store
            // item or its dependencies purchased.
            if (v == VehicleType.VW_GOLF_MK3 || CheckVehcileUnlocked(v))
            {
                Settings.GameSettings.Instance.levelSettings.LevelName = "FreeRoam";
                Settings.GameSettings.Instance.levelSettings.GameMode = GameMode.Sandbox;
                Settings.GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
                Settings.GameSettings.Instance.levelSettings.VehicleType = Garage.GarageVehiclesList.Instance.CurrentGarageVehicle.vehicleType;
                LevelLoader.LoadLevel(UnitySceneManager.GameSceneName);
            }
        }
    }
}
