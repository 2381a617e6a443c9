/*
 * Component whose public MATURE_NOW method takes no arguments and returns nothing.
 */
using UnityEngine;

public class MatureNow : MonoBehaviour {

	public void MATURE_NOW()
    {
    }
}
