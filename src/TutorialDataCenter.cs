/*
 * Converts rows of text from TutorialRawData into typed TutorialRecord entries that are ready to
 * use. ProcessRawData rebuilds tutorialList in the same order as rawDataList. Enum names are
 * parsed case-insensitively, and comma-separated lists are split into conditions and function
 * names. When a field fails to parse, an error naming the row's Order is logged and the field
 * keeps its default. ExecuteInEditMode lets the component run in the editor as well as in play
 * mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[System.Serializable]
public class TutorialRecord
{
    public TutorialController.ETutorialTriggerTiming triggerTiming;
    /// <summary>
    /// Key/value pairs parsed from text of the form "key=value,key=value".
    /// </summary>
    public List<TutorialCondition> completeCondition;
    public List<string> completeFunction;
    public TutorialController.ETutorialClickTiming doneOnClick = TutorialController.ETutorialClickTiming.NONE;
    public Sprite spriteContent;
    public int fallback;
    public string UIPrefab;
    public TutorialGift gift; 
}

[System.Serializable]
public class TutorialCondition
{
    public string Key;
    public string Value;
}

[System.Serializable]
public class TutorialGift
{
    public enum EGiftType{Gem, None}
    public EGiftType type = EGiftType.None;
    public string param = string.Empty;
}

[ExecuteInEditMode]
public class TutorialDataCenter : MonoBehaviour {

    private const string spritePath = "Assets/Arts/UI/Tutorial/";

    public List<TutorialRawData> rawDataList;
    public List<TutorialRecord> tutorialList;

    public void ProcessRawData(){
        Debug.Log("ProcessRawData of tutorial");
        // A null or empty source logs an error and leaves the existing tutorialList untouched.
        if(rawDataList == null || rawDataList.Count == 0){
            Debug.LogError("ProcessRawData of tutorial failed!");
            return;
        }
        // Clearing first means repeated runs replace the entries instead of appending duplicates.
        tutorialList.Clear();
        char[] spliter = {','}; 
        for(int i = 0; i < rawDataList.Count; i ++){
            TutorialRecord record = new TutorialRecord();
            //trigger timing
            if(!String.IsNullOrEmpty(rawDataList[i].TriggerTiming)){
                try{
                    // An unknown name makes Enum.Parse throw. That exception is caught, and
                    // triggerTiming keeps the enum's zero value.
                    record.triggerTiming = (TutorialController.ETutorialTriggerTiming) Enum.Parse( typeof(TutorialController.ETutorialTriggerTiming), rawDataList[i].TriggerTiming, true);
                }catch(Exception){
                    Debug.LogError("Unknown trigger timing of order #" + rawDataList[i].Order);
                }
            }else{
                record.triggerTiming = TutorialController.ETutorialTriggerTiming.AUTO;
            }
            record.completeCondition = new List<TutorialCondition>();
            record.fallback = rawDataList[i].Fallback;
            //condition
            if(!String.IsNullOrEmpty(rawDataList[i].CompleteCondition)){
                string[] tmpSplitCondition = rawDataList[i].CompleteCondition.Split(spliter);
                for(int j = 0; j < tmpSplitCondition.Length; j ++){
                    if(!tmpSplitCondition[j].Contains("=")){
                        Debug.LogError("Unknown complete condition of order #" + rawDataList[i].Order);
                    }else{
                        TutorialCondition condition = new TutorialCondition();
                        // The split happens at the first '=', so "k=v=w" gives Key "k" and Value
                        // "v=w". No trimming is done, so surrounding spaces stay in both parts.
                        condition.Key = tmpSplitCondition[j].Substring(0,tmpSplitCondition[j].IndexOf('='));
                        condition.Value = tmpSplitCondition[j].Substring(tmpSplitCondition[j].IndexOf('=')+1);
                        record.completeCondition.Add(condition);
                    }
                }
            }
            record.completeFunction = new List<string>();
            //function
            if(!String.IsNullOrEmpty(rawDataList[i].CompleteFunction)){
                string[] tmpSplitFunction = rawDataList[i].CompleteFunction.Split(spliter);
                for(int j = 0; j < tmpSplitFunction.Length; j ++){
                    // Names are trimmed, but empty entries are kept, so "a,,b" yields "a", "",
                    // "b".
                    record.completeFunction.Add(tmpSplitFunction[j].Trim());
                }
            }
            //doneOnClick
            if(!String.IsNullOrEmpty(rawDataList[i].DoneOnClick)){
                try{
                    // On a parse failure, the field keeps its initializer value, NONE.
                    record.doneOnClick = (TutorialController.ETutorialClickTiming) Enum.Parse( typeof(TutorialController.ETutorialClickTiming), rawDataList[i].DoneOnClick, true);
                }catch(Exception){
                    Debug.LogError("Unknown done on click timing of order #" + rawDataList[i].Order);
                }
            }else{
                record.doneOnClick = TutorialController.ETutorialClickTiming.NONE;
            }
            record.gift = new TutorialGift();
            //giftType
            if(String.IsNullOrEmpty(rawDataList[i].GiftType)){
                record.gift.type = TutorialGift.EGiftType.None;
            }else{
                try{
                    record.gift.type = (TutorialGift.EGiftType) Enum.Parse( typeof(TutorialGift.EGiftType), rawDataList[i].GiftType, true);
                    // param is copied only when the type parses; otherwise the gift stays None
                    // with an empty param.
                    record.gift.param = rawDataList[i].GiftParam;
                }catch(Exception){
                    Debug.LogError("Unknown gift type of order #" + rawDataList[i].Order);
                }
            }
            record.UIPrefab = rawDataList[i].UIPrefab;
            tutorialList.Add(record);
        }
    }

}
