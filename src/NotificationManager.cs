/*
 * Adds a NotificationAndroid component at startup, broadcasts a clear at start and on resume, and
 * on pause schedules one notification for each delay in scheduledPop. Each one has a localized
 * title and one of three randomly picked messages. The three body- and mold-related methods only
 * log that they are disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour {

	private const string LOCAL_SCHEDULED_POP_PREFIX = "LocalNotification_";

	/// <summary>
	/// Delays in seconds: 3 days (259200), 7 days (604800) and 2628000, about 30.4 days.
	/// </summary>
	public List<float> scheduledPop = new List<float> { 3 * 24 * 60 * 60f, 7 * 24 * 60 * 60f, 2628000f };

	public string BODY_READY_TITLE = "ALL BODY MATURE";
	public string BODY_READY_POST_FIX = " is ready!";

	public string BODY_START_MOLDING_TITLE = "BODY STARTING TO MOLD!";
	public string BODY_START_MOLDING_POST_FIX = " is molding!";
	
	void Start () {
		Attach();
		ClearNotification();
	}
	
	void Attach() {
		gameObject.AddComponent<NotificationAndroid>();
	}

	public void OnApplicationPause(bool isPause) {
		// Scheduling happens on pause and clearing on resume.
		if (isPause) {
			NotificationLongestBodyMature();
			NotificationNearestMoldTimeStart();
			ScheduledLocalPop();
		} else {
			ClearNotification();
		}
	}

	public void ScheduledLocalPop() {
		if (scheduledPop == null || scheduledPop.Count == 0) {
			return;
		}

		for (int i = 0; i < scheduledPop.Count; i++) {
			NotificationSetting notiSetting = new NotificationSetting();

			notiSetting.title = LocalizationManager.Instance.GetText("LocalNotification_Title");
			// Random.Range with int arguments excludes the upper bound, so the key ends in 1, 2 or
			// 3.
			notiSetting.message = LocalizationManager.Instance.GetText(LOCAL_SCHEDULED_POP_PREFIX + Random.Range(1, 4));
			notiSetting.delay = scheduledPop[i];

            // The setting goes to this object and its children, to the platform's component
            // (NotificationAndroid) that Attach adds.
            BroadcastMessage("LocalPop", notiSetting, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void NotificationLongestBodyMature() {
        Debug.LogWarning("Disabled: NotificationLongestBodyMature");
    }

	public void NotificationNearestMoldTimeStart() {
        Debug.LogWarning("Disabled: NotificationNearestMoldTimeStart");
    }

	public void NotificationEatGaugeEmpty() {
        Debug.LogWarning("Disabled: NotificationEatGaugeEmpty");
    }

	public void ClearNotification() {
		BroadcastMessage("ClearLocalPop", SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// Payload broadcast to LocalPop; delay takes a scheduledPop value.
/// </summary>
public class NotificationSetting {
	public string title;
	public string message;
	public float delay;
}
