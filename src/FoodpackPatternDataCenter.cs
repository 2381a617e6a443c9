using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Groups food-pack progression entries by pack name so the running game can pick the entry that
/// covers the current level.
/// </summary>
public class FoodpackPatternDataCenter : MonoBehaviour 
{
    public List<FoodpackSubPatternDataRaw> rawData;
	
	// Data below are used to define initial special foodpack pattern
	// It con't contain exact progression pattern
    public List<FoodpackPatternProgressionData> levelProgression;
	public FoodpackPatternData data;

    // Actual data for game logic
    public Dictionary<string, List<FoodpackPatternProgressionData>> patternDict = new Dictionary<string, List<FoodpackPatternProgressionData>>();
	// Layer 1 : Foodpack Name "XXX"
	// Layer 2 : Level             0       1 2 3 4      5 6     7 8 9   10

    void Awake()
    {
        // Built in Awake so the data exists before any Start that reads it.
        data = new FoodpackPatternData(rawData);

        // Called after the serialized list is set, so the lookup holds every inspector entry.
        ConvertGameData(levelProgression);
    }

	// Use this for initialization
	void Start () 
	{
	}

    /// <summary>
    /// Rebuilds the lookup from scratch; entries keep their list order inside each pack, and
    /// lookups below depend on that order being ascending by Level.
    /// </summary>
    public void ConvertGameData(List<FoodpackPatternProgressionData> dataList)
    {
        Debug.Log("FoodpackPatternDataCenter: convert game data");

        // A fresh dictionary means a second call never doubles entries.
        patternDict = new Dictionary<string, List<FoodpackPatternProgressionData>>();

        for (int i = 0; i < dataList.Count; i++)
        {
            if (!patternDict.ContainsKey(dataList[i].FoodPack))
            {
                patternDict[dataList[i].FoodPack] = new List<FoodpackPatternProgressionData>();
            }

            patternDict[dataList[i].FoodPack].Add(dataList[i]);
        }
    }

    public void DumpPatternPack()
    {
        foreach (var item in patternDict) 
        {
            for (int i = 0; i < item.Value.Count; i++)
            {
                // Level is stored one above the level it starts at, so an entry with Level 5 is
                // logged as level 4.
                Debug.Log("Pack: " + item.Key + "@ level " + (item.Value[i].Level - 1));
            }
        }
    }

    /// <summary>
    /// Returns the first entry of a pack, which is its special starting pattern; null when the pack
    /// name is unknown.
    /// </summary>
    public FoodpackPatternProgressionData GetSpecialProgressionData(string id)
    {
        if (!patternDict.ContainsKey(id))
        {
            Debug.LogError("GetSpecialProgressionData failed, unknown id: " + id);
            return null;
        }

        return patternDict[id][0];
    }

    /// <summary>
    /// Gets the level progression pattern. This is the running method during the game.
    /// All problem needs to be checked at this big method
    /// </summary>
    /// <returns>The level progression pattern.</returns>
    /// <param name="level">Level.</param>
    public FoodpackPatternProgressionData GetLevelProgressionPattern(int level)
    {
        Debug.Log("GetLevelProgressionPattern: " + level);

        // The pack comes from the saved dynamic data, so a pack name missing from the table ends
        // here with null.
        if (!patternDict.ContainsKey(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodPatternID) || 
            patternDict[GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodPatternID] == null)
        {
            Debug.LogError("Unknown pattern pack name: " + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodPatternID);
            return null;
        }

        List<FoodpackPatternProgressionData> list = patternDict[GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodPatternID];

        for (int i = 0; i < list.Count; i++)
        {
            // The first entry whose start level (Level - 1) lies above the current level ends the
            // search; the entry before it covers the level. Example: starts 0, 5 and 7 with level
            // 6 stop at the third entry and return the second.
            if (list[i].Level - 1 > level)
            {
                if (i > 0)  // If current level fits "first level of pattern i"s range, then i - 1 is the efective pattern index
                {
                    // A grow limit on the current body level wins over the food warning, so at
                    // most one of the two hints is shown.
                    if (!string.IsNullOrEmpty(BodyController.Instance.GetCurrentBribelixLevelData().GrowLimit))
                    {
                        HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT, true);
                        HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, false);
                    }
                    else if (!string.IsNullOrEmpty(list[i - 1].Warning))
                    {
                        HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT, false);
                        HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, true);
                    }
                    else 
                    {
                        HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT, false);
                        HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, false);
                    }

                    return list[i - 1]; // Remember, list[0] is a special foodpack pattern. So, i = list[i].Level - 1 is the pattern that contains current level.
                }

                // When even the first entry starts above the level, the search stops and falls
                // through to the last entry.
                break;
            }
        }

        // Out range, return the last pattern

        if (!string.IsNullOrEmpty(BodyController.Instance.GetCurrentBribelixLevelData().GrowLimit))
        {
            HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT, true);
            HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, false);
        }
        else 
        {
            HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT, false);
            HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, true);
        }

        // Past the last start level the last entry is returned, and the new-food hint shows unless
        // a grow limit applies.
        return list[list.Count - 1];
    }
}
