/*
 * Forwards application pause and resume to each listed object through SendMessage. Objects get
 * Pause when the app pauses and Resume with the seconds elapsed when it resumes; objects without
 * those methods are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseManager : MonoBehaviour {
    private static PauseManager _instance = null;
    public static PauseManager Instance { get { return _instance; } }
    public List<GameObject> targetList = new List<GameObject>();
    private float _lastPauseTime;

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public void OnApplicationPause(bool isPause) {
        Debug.Log("OnApplicationPause " + isPause + "@" + Time.realtimeSinceStartup);
        // This is the time since the previous call. For example, pausing at 100 s and resuming at
        // 130 s passes 30.
        float pauseOffset = Time.realtimeSinceStartup - _lastPauseTime;
        for (int i = 0; i < targetList.Count; i++) {
            if (targetList[i] == null) {
                continue;
            }
            if (isPause) {
                targetList[i].SendMessage("Pause", SendMessageOptions.DontRequireReceiver);
            }
            else {
                targetList[i].SendMessage("Resume", pauseOffset, SendMessageOptions.DontRequireReceiver);
            }
        }
        _lastPauseTime = Time.realtimeSinceStartup;
    }

}
