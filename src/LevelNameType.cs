using System;

/// <summary>
/// A level name and its type, as listed in LevelTypeSettings.
/// </summary>
[Serializable]
public class LevelNameType
{
    public string levelName;
    public LevelType levelType;
}
