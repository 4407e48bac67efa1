using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// class to activate minimap in all games and any time's settings in specified games 
/// </summary>
public class LevelTypeManager : MonoBehaviour
{
    /// <summary>
    /// indiviual specific settings in the scriptable levelTypeSettings file.
    /// </summary>
    [Serializable]
    public struct LevelTypeSpecificSettings
    {
        public LevelType levelType;

        public SpecificSettings settings;
    }

    /// <summary>
    /// specifed settings which vary on levelType
    /// </summary>
    [Serializable]
    public struct SpecificSettings
    {
        public bool isMinimapEnabled;

        public ScoringMode scoringMode;

        public TimeFlow timeFlow;

        public TimeoutBehaviour timeoutBehavoiur;
    }

    private ScoringMode scoringMode;
    private TimeFlow timeFlow;
    private TimeoutBehaviour timeoutBehavoiur;

    /// <summary>
    /// Settings applied when the level type has no specific settings
    /// </summary>
    public SpecificSettings defaultSettings;

    public List<LevelTypeSpecificSettings> levelTypeSettings;

    /// <summary>
    /// Our level settings file
    /// </summary>
    public LevelTypeSettings levelTypeSettingsAsset;

    /// <summary>
    /// on Awake save current settings
    /// </summary>
    private void Awake()
    {
        // Each level preload swaps the config for that level's type. The handler is removed in
        // OnDestroy.
        GameManager.Instance.LevelPreload += HandleLevelPreload;

        // The config values at Awake are kept so OnDestroy can restore them after level-type
        // settings have changed them.
        scoringMode = GameConfigDataManager.Instance.Config.ScoringMode;
        timeFlow = GameConfigDataManager.Instance.Config.TimeSettings.TimeFlow;
        timeoutBehavoiur = GameConfigDataManager.Instance.Config.TimeSettings.TimeoutBehaviour;
    }

    /// <summary>
    /// on destroy revert Settings
    /// </summary>
    private void OnDestroy()
    {
        // Instance is checked because it may already be null when this object is destroyed.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelPreload -= HandleLevelPreload;
        }

        // The minimap is always re-enabled on revert, because its state at Awake is not saved.
        RevertSeetingsToDefault();
    }

    /// <summary>
    /// revert settings to the values saved in Awake,
    /// called in OnDestroy
    /// </summary>
    private void RevertSeetingsToDefault()
    {
        // enable minimap
        Minimap.isMapEnabled = true;
        // restore saved scoring mode
        GameConfigDataManager.Instance.Config.ScoringMode = scoringMode;
        // restore saved time flow
        GameConfigDataManager.Instance.Config.TimeSettings.TimeFlow = timeFlow;
        // restore saved timeout behaviour
        GameConfigDataManager.Instance.Config.TimeSettings.TimeoutBehaviour = timeoutBehavoiur;
    }

    /// <summary>
    /// actually appply new settings,
    /// let minimap to use
    /// </summary>
    /// <param name="levelSettings">specifc settings which we assign for each game type, this is returned in ManageLevelType(int type)</param>
    private void ApplySettings(SpecificSettings levelSettings)
    {
        Minimap.isMapEnabled = levelSettings.isMinimapEnabled;
        GameConfigDataManager.Instance.Config.ScoringMode = levelSettings.scoringMode;
        GameConfigDataManager.Instance.Config.TimeSettings.TimeFlow = levelSettings.timeFlow;
        GameConfigDataManager.Instance.Config.TimeSettings.TimeoutBehaviour = levelSettings.timeoutBehavoiur;
    }

    /// <summary>
    /// when level is preloaded set minimap when mini game mode
    /// </summary>
    private void HandleLevelPreload()
    {
        int levelType = GetLevelType(Settings.GameSettings.Instance.loadedLevelSettings.LevelName);
        // -1 means there is no asset or the level name is not listed. Nothing is applied then, so
        // whatever settings were applied for the previous level stay in effect.
        if (levelType >= 0)
        {
            ManageLevelType(levelType);
        }
    }

    /// <summary>
    /// apply settings for given game mode
    /// </summary>
    /// <param name="type">enum levelType</param>
    private void ManageLevelType(LevelType type)
    {
        ManageLevelType((int)type);
    }

    private void ManageLevelType(int type)
    {
        // A type listed in the asset but missing from levelTypeSettings falls back to
        // defaultSettings. If a type appears twice, the first entry wins.
        int index = levelTypeSettings.FindIndex((x) => (int)x.levelType == type);
        if (index < 0)
        {
            // default values
            ApplySettings(defaultSettings);
        }
        else
        {
            // specific values which we can set variations in levelTypesSettings
            ApplySettings(levelTypeSettings[index].settings);
        }
    }

    /// <summary>
    /// searches in scriptable config for given level data
    /// </summary>
    /// <returns>The level type.</returns>
    /// <param name="levelName">Level name.</param>
    private int GetLevelType(string levelName)
    {
        // Without an asset, every level counts as untyped.
        if (levelTypeSettingsAsset == null)
        {
            return -1;
        }

        // The level name must match exactly (case-sensitive), and the first matching entry is
        // used.
        int index = levelTypeSettingsAsset.levelTypeData.FindIndex((x) => x.levelName == levelName);
        if (index >= 0)
        {
            return (int)levelTypeSettingsAsset.levelTypeData[index].levelType;
        }

        return -1;
    }
}
