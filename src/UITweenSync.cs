/*
 * When isSync is set, restarts every enabled tweener in uiTweenList by setting tweenFactor to
 * zero; disabled tweeners keep their progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITweenSync : MonoBehaviour {
	public bool isSync;
	public List<UITweener>	uiTweenList;

	public void Sync() {
		for( int i = 0 ; i < uiTweenList.Count ; ++i ) {
			if( !uiTweenList[i].enabled ) {
				continue;
			}
			
			uiTweenList[i].tweenFactor = 0.0f;
		}
	}

	void Update() {
		if( isSync ) {
			isSync = false;
			Sync();
		}
	}
}
