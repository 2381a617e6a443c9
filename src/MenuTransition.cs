/*
 * Holds a page number and forward and backward menu types for an object, both set to MAX by
 * default.
 */
using UnityEngine;

public class MenuTransition : MonoBehaviour {
	public int pageNumber;
	public MenuController.EMenuType forwardMenuType = MenuController.EMenuType.MAX;
	public MenuController.EMenuType backwardMenuType = MenuController.EMenuType.MAX;
}
