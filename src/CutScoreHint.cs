/*
 * Shows a floating "+score" label that fades and moves, then reports back and removes itself.
 * SetNumber styles the label by growing and combo state, offsets both ends of the position tween
 * and starts both tweens. OnEffectFinish then tells the stored TotalBodyScore, by this object's
 * name, and destroys the object. Awake must run before SetNumber, since it caches the label and
 * both tweens from this object.
 */
using UnityEngine;

public class CutScoreHint : MonoBehaviour
{
	private UILabel _label;
	private TweenAlpha _tweenAlpha;
	private TweenPosition _tweenPos;
	private TotalBodyScore _controller;
	
	public int MATURE_FONT_SIZE = 200;
	public int IMMATURE_FONT_SIZE = 80;
	
	public Color MATURE_FONT_COLOR = Color.white;
	public Color MATURE_FONT_EDGE_COLOR = Color.yellow;
	
	public Color IMMATURE_FONT_COLOR = Color.black;
	public Color COMBO_FONT_COLOR = Color.green;
	
	void Awake()
	{
		_label = gameObject.GetComponent<UILabel>();
		_tweenAlpha = gameObject.GetComponent<TweenAlpha>();
		_tweenPos = gameObject.GetComponent<TweenPosition>();
	}
	
	/// <summary>
	/// Sets the number.
	/// @param controller The callback object.
	/// </summary>
	public void SetNumber(int score, TotalBodyScore controller, int YOffset, bool isGrowing, bool isCombo)
	{
		_controller = controller;
		_label.text = "+" + score;
		if (isGrowing)
		{
			_label.color = IMMATURE_FONT_COLOR;
			_label.effectColor = IMMATURE_FONT_COLOR;
			_label.fontSize = IMMATURE_FONT_SIZE;
		}
		else
		{
			_label.color = Color.white;
			_label.fontSize = MATURE_FONT_SIZE;
			if (isCombo)
			{
				_label.effectColor = COMBO_FONT_COLOR;
			}
			else
			{
				_label.effectColor = MATURE_FONT_EDGE_COLOR;
			}
		}
		//update anim start position. use uilabel height as interval
		_tweenAlpha.enabled = true;
		// Both tween ends shift by YOffset label heights, down for a positive YOffset, so several
		// hints can sit one label apart: YOffset 2 with a 60-unit label lowers from.y and to.y by
		// 120.
		_tweenPos.from.y -= YOffset * (float)_label.height;
		_tweenPos.to.y -= YOffset * (float)_label.height;
		_tweenPos.enabled = true;
	}
	
	/// <summary>
	/// Called when tween finish
	/// </summary>
	public void OnEffectFinish()
	{
		//notify callback
		if (_controller != null)
		{
			_controller.OnTweenOver(gameObject.name);
		}
		Destroy(gameObject);
	}
}
