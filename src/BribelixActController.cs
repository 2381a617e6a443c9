using UnityEngine;

public class BribelixActController : MonoBehaviour 
{
	private static BribelixActController _instance;

    public static BribelixActController Instance
	{
		get { return _instance; }
	}

	public HeadController Head;
	public BodyController Body;
	public CutController Cutter;

	void Awake () 
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}

	/// <summary>
	/// Reports the press to the tutorial before the mouth opens.
	/// </summary>
	public void OnScreenPress()
	{
		// Bribelix open his mouse
		TutorialController.Instance.OnProbedButtonClicked(TutorialController.ETutorialClickTiming.BRIBELIX_CLICKED);
		Head.OpenMouth();
	}

	public void OnScreenRelease()
	{
		// Bribelix close his mouse
		Head.CloseMouth();
	}

	public void OnSlashSwipe(Gesture gesture, string bodyName)
	{
		// Bribelix perform a slash
		Cutter.ShowSlash(gesture, bodyName);
	}
}
