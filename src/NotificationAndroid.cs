/*
 * Schedules and cancels local notifications on Android by calling the static Java methods
 * startAlarm and cancelAlarm through AndroidJavaObject; NotificationManager reaches LocalPop and
 * ClearLocalPop through BroadcastMessage.
 */
using UnityEngine;

public class NotificationAndroid : MonoBehaviour {

    private AndroidJavaObject _nativeObj;

    void Start() {
    }

    public void SendNotification() {
        DebugLabel.Instance.Append("SendNotification");
        _nativeObj = new AndroidJavaObject("com.macaronics.notification.AlarmReceiver");
        // Test entry that fires a fixed notification with delay 10 and logs to DebugLabel.
        _nativeObj.CallStatic("startAlarm", "BribelixTest", "Test notification", "Hello world~", 10);
    }

    public void LocalPop(NotificationSetting setting) {
        _nativeObj = new AndroidJavaObject("com.macaronics.notification.AlarmReceiver");
        // The float delay is truncated to int, e.g. 259200.5 becomes 259200.
        _nativeObj.CallStatic("startAlarm", "Bribelix", setting.title, setting.message, (int)setting.delay);
    }

    public void ClearLocalPop() {
        _nativeObj = new AndroidJavaObject("com.macaronics.notification.AlarmReceiver");
        _nativeObj.CallStatic("cancelAlarm");
    }
}
