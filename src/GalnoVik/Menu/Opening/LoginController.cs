/*
 * Logs the device's network reachability to analytics, then performs a guest login by hiding the
 * opening screen and loading save data before starting.
 */
using Facebook;
using GalnoVik.Login.RequestResponses;
using UnityEngine;

namespace GalnoVik.Menu.Opening
{
	public class LoginController : MonoBehaviour
	{
		[SerializeField]
		OpeningController opening;

		[SerializeField]
		AnalyticManager analyticManager;

		public void LogConnection()
		{
			// The event is only logged when an analytics manager is assigned.
			if (analyticManager)
			{
				var status = Application.internetReachability;
				Debug.Log("ConnectStatus: " + status);
				
				analyticManager.LogEvent("Account_Login","Status", status.ToString());
			}
		}

		public void GuestLogin()
		{
			this.LogConnection();

			opening.Hide();
			SaveDataCenter.Instance.LoadThenStart();
		}
	}
}
