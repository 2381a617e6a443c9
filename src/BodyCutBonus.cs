/*
 * Setting ExtraBonus registers this component in the combo manager's dictionary under its
 * GameObject name, replacing any entry with that name.
 */
using UnityEngine;

public class BodyCutBonus : MonoBehaviour
{
    public int ComboNumber = 0;
    public bool IsMaxCombo = false;
	public BodyCutBonus () {}

    private int _extraBonus = 0;
	public int ExtraBonus
	{
	    get { return _extraBonus; }
        set
	    {
	        _extraBonus = value;
            ComboBonusManager.Instance.bodyBonusDict[name] = this;
	    }
	}
}
