/*
 * Maps a mold value to its MoldData row.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoldDataCenter : MonoBehaviour 
{
    public List<MoldData> dataList = new List<MoldData>();

    /// <summary>
    /// Returns the first row in list order whose inclusive Min to Max range holds the value, e.g. 5
    /// matches a 0 to 5 row; no match returns null.
    /// </summary>
    public MoldData GetMoldDataFromMoldValue(int moldValue)
    {
        if (dataList == null) return null;

        for (int i = 0; i < dataList.Count; i++)
        {
            if (moldValue >= dataList[i].MinMoldValue && moldValue <= dataList[i].MaxMoldValue)
            {
                return dataList[i];
            }
        }

        return null;
    }
}
