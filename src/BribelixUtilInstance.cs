/*
 * Singleton MonoBehaviour; the first instance to wake is kept. TimeIndependentInvoke runs an
 * action after a delay counted in real time, so Time.timeScale has no effect on it. The coroutine
 * checks once per frame.
 */
using UnityEngine;
using System.Collections;

public class BribelixUtilInstance : MonoBehaviour {
    public static BribelixUtilInstance Instance{ 
        get{
            return _instance;
        }
    }

    private static BribelixUtilInstance _instance;

	void Awake () {
        if(_instance == null){
            _instance = this;
        }
	}
    
    public void TimeIndependentInvoke(System.Action act, float delay){
        StartCoroutine(timeIndependentCoroutine(act, delay));
    }
    public IEnumerator timeIndependentCoroutine(System.Action act, float delay){
        float startTime = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup < startTime + delay){
            yield return null;
        }
        act();
    }
}
