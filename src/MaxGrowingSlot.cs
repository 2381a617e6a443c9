/*
 * Adds a parsed string amount to the maximum growing bodies and that many grow-up cooldown slots
 * to the HUD.
 */
using UnityEngine;

public class MaxGrowingSlot : MonoBehaviour {

	void Start () {
	
	}
	

    public void SLOT_UP(string numberStr)
    {
		Debug.Log("Increase growing body");

		int number = int.Parse(numberStr);
		
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxGrowingBody += number;

		HudController.Instance.AddGrowUpCDSlot(number);
    }

}
