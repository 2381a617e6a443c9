/*
 * At start, rebuilds a reference to the saved Parse installation from its id in PlayerPrefs, or
 * logs a First_Launch event when no id is stored.
 */
using UnityEngine;
using Parse;

public class PushBehaviorScript : MonoBehaviour
{
  private bool tokenSent;
  public ParseObject currentInstallation;
  
  void Start()
  {
    if (PlayerPrefs.HasKey ("currentInstallation")) {
      string installationId = PlayerPrefs.GetString ("currentInstallation");
      // CreateWithoutData builds only a reference by id, and no fields are fetched here.
      currentInstallation = ParseObject.CreateWithoutData("_Installation", installationId);
    }else{
		AnalyticManager.Instance.LogEvent("First_Launch");
	}
  }
  
  void FixedUpdate()
  {
  }
}
