/*
 * Holds references to the sprite and text label of a tutorial popup.
 */
using UnityEngine;

public class TutorialPopupContent : MonoBehaviour {
	public UI2DSprite sprite;
	public UILabel text;
}
