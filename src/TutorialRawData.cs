/*
 * One serializable tutorial row, mostly strings, which TutorialDataCenter.ProcessRawData parses
 * into a TutorialRecord.
 */
using UnityEngine;

[System.Serializable]
public class TutorialRawData {
    public int Order;
    public int Fallback;
    public string UIPrefab;
    public string TriggerTiming;
    public string CompleteCondition;
    public string CompleteFunction;
    public string DoneOnClick; 
    public string GiftType;
    public string GiftParam;
    public string Sprite;
}
