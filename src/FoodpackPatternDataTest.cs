/*
 * Builds a FoodpackPatternData from the inspector-assigned raw list when the component starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodpackPatternDataTest : MonoBehaviour {

    public FoodpackPatternData data;

    public List<FoodpackSubPatternDataRaw> rawDataList;

    void Start()
    {
        data = new FoodpackPatternData(rawDataList);
    }
}
