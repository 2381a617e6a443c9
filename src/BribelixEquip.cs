/*
 * Swaps cosmetic hat and glasses prefabs on the character. Each setter removes every child under
 * its dock, loads the named prefab from Resources, parents it to the dock at unit scale and zero
 * offset, and moves it and all its children to this object's layer so it renders with the
 * character.
 */
using UnityEngine;

public class BribelixEquip : MonoBehaviour
{
    private const string HAT_PREFAB_PATH = "Art/Hat/";
    private const string GLASS_PREFAB_PATH = "Art/Glass/";

    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    private static BribelixEquip _instance;
    public static BribelixEquip Instance
	{
		get { return _instance; }
	}

    public string currentHatName;
	public GameObject hatDock;
    public string currentGlassName;
    public GameObject glassDock;

	public bool isSetHat;
	public bool isSetGlass;
	public string setHatName = string.Empty;

	void Awake () 
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Inspector toggles: a set flag calls its setter once with setHatName on the next frame
		// and clears itself.
		if (isSetHat)
		{
			isSetHat = false;
			SetHat(setHatName);
		}

		if (isSetGlass)
		{
			isSetGlass = false;
			SetGlass(setHatName);
		}
	}

	public void SetHat(string hatName)
	{
		currentHatName = hatName;
        
		if (hatDock.transform.childCount > 0)
		{
            // Children are destroyed immediately and in reverse so indices stay valid while the
            // list shrinks, and the dock is empty before the new hat arrives.
            for (int i = hatDock.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(hatDock.transform.GetChild(i).gameObject);
            }
		}

        // The name must match a prefab under Art/Hat/, since Resources.Load returns null for an
        // unknown name.
        GameObject newHat = Instantiate(Resources.Load(HAT_PREFAB_PATH + hatName)) as GameObject;
        
        newHat.transform.parent = hatDock.transform;
        newHat.transform.localScale = Vector3.one;
	    newHat.transform.localPosition = Vector3.zero;
        newHat.layer = gameObject.layer;
        // Setting layer on the root alone leaves its children on their prefab layers;
        // SetChildLayer applies it down the hierarchy.
        NGUITools.SetChildLayer(newHat.transform, newHat.layer);
	}

    public void SetGlass(string eyeName)
    {
        currentGlassName = eyeName;
        
        if (glassDock.transform.childCount > 0)
        {
            for (int i = glassDock.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(glassDock.transform.GetChild(i).gameObject);
            }
        }
        Debug.Log("SetGlass: " + eyeName);
        GameObject newGlass = Instantiate(Resources.Load(GLASS_PREFAB_PATH + eyeName)) as GameObject;
        newGlass.transform.parent = glassDock.transform;
        newGlass.transform.localScale = Vector3.one;
        newGlass.transform.localPosition = Vector3.zero;
        newGlass.layer = gameObject.layer;
        NGUITools.SetChildLayer(newGlass.transform, newGlass.layer);
    }
}
