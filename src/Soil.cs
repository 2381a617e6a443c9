using UnityEngine;

/// <summary>
/// The soil tile a body segment rests on. When a segment is laid on it, the mold row for the soil's
/// mold value (plus the equipped items' mold value) gives the time the soil starts molding and, after
/// the row's rotten time, the time the segment rots. A soil without a segment does not mold.
/// </summary>
public class Soil : MonoBehaviour
{
    public bool isMolding = false;
    public float startMoldTimeStamp = 0f;
    public float rottenTimeStamp = 0f;

    private SoilData _soilData = null;
    private Body _body = null;

    /// <summary>
    /// Setting a segment starts its mold clock; a saved segment overwrites the times right after.
    /// </summary>
    public Body body
    {
        get { return _body; }
        set
        {
            _body = value;
            if (_body != null)
            {
                StartMoldClock();
            }
        }
    }

    public void SetSoilData(SoilData data)
    {
        _soilData = data;
    }

    void Update()
    {
        if (_body == null || _body.IsRotten)
        {
            return;
        }

        // Times at or before now are due, so a segment saved as rotten (all times zero) molds and
        // rots on its first frame.
        if (!isMolding && startMoldTimeStamp <= Time.realtimeSinceStartup)
        {
            isMolding = true;
            startMoldTimeStamp = 0f;
        }

        if (isMolding && rottenTimeStamp <= Time.realtimeSinceStartup)
        {
            CleanMolding();
            _body.Rotten();
        }
    }

    public void CleanMolding()
    {
        isMolding = false;
        startMoldTimeStamp = 0f;
        rottenTimeStamp = 0f;
    }

    private void StartMoldClock()
    {
        isMolding = false;

        int moldValue = _soilData.moldValue + ItemEffectManager.Instance.dynamicData.moldValuePlus;
        MoldData moldData = GameDataCenter.Instance.MoldData.GetMoldDataFromMoldValue(moldValue);
        if (moldData == null)
        {
            // No mold row holds this value, so the segment never molds.
            startMoldTimeStamp = float.MaxValue;
            rottenTimeStamp = float.MaxValue;
            return;
        }

        startMoldTimeStamp = Time.realtimeSinceStartup + Random.Range((float)moldData.MinMoldStartTime, (float)moldData.MaxMoldStartTime);
        rottenTimeStamp = startMoldTimeStamp + moldData.RottenTime;
    }
}
