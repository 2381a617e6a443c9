/*
 * Marks one stomach slot as on or off. Switching it on swaps in the on sprite, plays a scale tween
 * and enables the collider. Switching it off restores the off sprite and the pre-tween scale. When
 * the slot is released, its GameObject name is reported to its controller.
 */
using UnityEngine;

public class StomachSlot : MonoBehaviour
{
	private bool _isOn = false;
	public  bool isOn
	{
		get 
		{
			return _isOn;
		}
		set 
		{
			// Setting the current value again does nothing, so the tween is not restarted and the
			// saved scale is not overwritten.
			if (value == _isOn) 
			{
				return;
			}
			
			if (value == true) 
			{
				PlayAnimation();
				if (_render != null) 
				{
					_render.sprite = OnSprite;
				}
			}
			else 
			{
				StopAnimation();
				if (_render != null) 
				{
					_render.sprite = OffSprite;
				}
			}
			
			_isOn 			  = value;
			// The collider is enabled only while the slot is on.
			this.collider.enabled = value;
		}
	}
	
	public Sprite OnSprite;
	public Sprite OffSprite;
	public BodyCDStatus Controller;
	
	public Vector3 _originalScale = Vector3.one;
	
	private SpriteRenderer _render = null;
	private TweenScale _tweener	   = null;
	
	private void Awake() 
	{
		_render = this.gameObject.GetComponent<SpriteRenderer>();
		_tweener= this.gameObject.GetComponent<TweenScale>();
	}
	
	public void PlayAnimation()
	{
		// The scale is saved before the tween changes it, so StopAnimation can restore it.
		_originalScale = transform.localScale;
		
		_tweener.enabled = true;
		_tweener.PlayForward();
	}
	
	public void StopAnimation()
	{
		_tweener.enabled  = false;
		transform.localScale = _originalScale;
	}
	
	public void OnPress(bool isPressed)
	{
		if (isPressed == false) 
		{
			// Only the release is reported, and the slot is identified by its GameObject name.
			Controller.OnSlotPressed(this.name);
		}
	}
}
