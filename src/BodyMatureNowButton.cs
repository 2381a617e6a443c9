/*
 * Lets a button release open the mature-now view on the Body two levels above it, and shows a gem
 * price in a sibling Price label.
 */
using UnityEngine;

public class BodyMatureNowButton : MonoBehaviour
{
    Body _rootBody;
    UILabel _priceLabel;

    void Awake()
    {
        BuildObjReference();
    }

    void BuildObjReference()
    {
        _rootBody = transform.parent.parent.gameObject.GetComponent<Body>();
        _priceLabel = transform.parent.FindChild("Price").gameObject.GetComponent<UILabel>();
    }

	// Use this for initialization
	void Start ()
    {
	
	}

    public void OnPress(bool isPress)
    {
        // Acts on release (isPress false) only, so the press itself does nothing.
        if(!isPress)
        {
            if(_rootBody != null)
            {
                _rootBody.ShowMatureNow();
            }
        }
    }

    public void SetPrice(int gemPrice)
    {
        if (_priceLabel != null)
        {
            _priceLabel.text = string.Empty + gemPrice;
        }
    }
}
