/*
 * Holds a list of level-name and level-type pairs and answers lookups both ways: the type for a
 * level name or number, and every level name of a given type. Numbered lookups build the name as
 * "level" plus a two-digit number, so 7 becomes "level07" and 12 becomes "level12".
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// scriptable object in which we mantain list of game and its type
/// contains function to return level type or
/// list of all level names according to thier type
/// </summary>
[CreateAssetMenu(fileName = "LevelTypeSettings", menuName = "Settings/LevelTypeSettings", order = 1)]
public class LevelTypeSettings : ScriptableObject
{
    public List<LevelNameType> levelTypeData = new List<LevelNameType>();

    public LevelType GetLevelType(int levelNumber)
    {
        string levelName = "level" + (levelNumber > 9 ? levelNumber.ToString() : "0" + levelNumber.ToString());
        return GetLevelType(levelName);
    }

    public LevelType GetLevelType(string levelName)
    {
        int index = levelTypeData.FindIndex((x) => x.levelName == levelName);
        if (index >= 0)
        {
            return levelTypeData[index].levelType;
        }

        // When no entry matches, index is -1, so the result is the LevelType value -1, which
        // GetLevelTypeInt turns back into -1.
        return (LevelType)index;
    }

    public int GetLevelTypeInt(int levelNumber)
    {
        string levelName = "level" + (levelNumber > 9 ? levelNumber.ToString() : "0" + levelNumber.ToString());
        return GetLevelTypeInt(levelName);
    }

    public int GetLevelTypeInt(string levelName)
    {
        return (int)GetLevelType(levelName);
    }

    public string[] GetAllLevelsWithLevelType(int levelType)
    {
        return GetAllLevelsWithLevelType((LevelType)levelType);
    }

    public string[] GetAllLevelsWithLevelType(LevelType levelType)
    {
        // Names come back in list order, and the array is empty when no entry has the type.
        List<LevelNameType> levelNamesInType = levelTypeData.FindAll((x) => x.levelType == levelType);
        string[] levelNames = new string[levelNamesInType.Count];
        for (int index = 0; index < levelNamesInType.Count; index++)
        {
            levelNames[index] = levelNamesInType[index].levelName;
        }

        return levelNames;
    }
}
