/*
 * Sends a button release to a given shop page. It opens the research menu through
 * PressMenuController, asks NewShopController.Instance for the page matching toCategory, and
 * rewinds its scroll view.
 */
using UnityEngine;

public class RedirectToShopButton : MonoBehaviour {
	public NewShopData.EShopCategory toCategory = NewShopData.EShopCategory.None;

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Acts only on release (isPressed false). Categories without a case, such as Necklace or None,
	/// only log.
	/// </summary>
	public void OnPress (bool isPressed) {
		if (!isPressed)
		{
			Debug.Log("OnRedirectShopButtonPressed: " + toCategory);
			switch(toCategory)
			{
			case NewShopData.EShopCategory.Costume:
				PressMenuController.Instance.OnResearchButtonClicked();
				NewShopController.Instance.OnOthersButtonPressed();
				NewShopController.Instance._scrollView.ResetPosition();
				break;
			case NewShopData.EShopCategory.Crystal:
			PressMenuController.Instance.OnResearchButtonClicked();
				NewShopController.Instance.OnCrystalButtonPressed();
				NewShopController.Instance._scrollView.ResetPosition();
				break;
			case NewShopData.EShopCategory.ProgPack:
				PressMenuController.Instance.OnResearchButtonClicked();
				NewShopController.Instance.OnFoodpackButtonPressed();
				NewShopController.Instance._scrollView.ResetPosition();
				break;
			case NewShopData.EShopCategory.IAP:
				PressMenuController.Instance.OnResearchButtonClicked();
				NewShopController.Instance.OnIAPButtonPressed();
				NewShopController.Instance._scrollView.ResetPosition();
				break;
			}
		}
	}
}
