/*
 * Serializable row pairing an inclusive mold-value range with rot and mold-start timings.
 */
using UnityEngine;

[System.Serializable]
public class MoldData 
{
    public int Index;
    public int MinMoldValue;
    public int MaxMoldValue;
    public int RottenTime;

    public int MinMoldStartTime;
    public int MaxMoldStartTime;
    public int KillMold;
}
