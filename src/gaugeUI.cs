/*
 * Animates a fill gauge found under the child named Gauge. It either tweens the gauge to a ratio
 * with one white flash, or flashes it again and again.
 */
using UnityEngine;
using Holoville.HOTween;

public class gaugeUI : MonoBehaviour
{
    private const float TWEEN_TIME = 0.2f;

    private UI2DSprite _sprite;
    private Color _originalColor;
    void Start()
    {
        _sprite = transform.FindChild("Gauge").gameObject.GetComponent<UI2DSprite>();
        _originalColor = _sprite.color;
    }

    public void SetBar(int current, int max)
    {
        // Killing first stops any running flash, so the new tweens do not compete over color.
        HOTween.Kill(_sprite);
        
        _sprite.color = _originalColor;
        // Current 3 and max 4 tween the fill to 0.75 over 0.2 s, ignoring time scale; max must be
        // above zero.
        HOTween.To(_sprite, TWEEN_TIME,
                   new TweenParms().Prop("fillAmount", (float)current / max).UpdateType(UpdateType.TimeScaleIndependentUpdate));
        HOTween.To(_sprite, TWEEN_TIME,
                   new TweenParms().Prop("color", Color.white).UpdateType(UpdateType.TimeScaleIndependentUpdate).Loops(2, LoopType.Yoyo));
    }

    public void FlashBar()
    {
        HOTween.Kill(_sprite);
        _sprite.color = _originalColor;
        _sprite.fillAmount = 1;
        // 100 yoyo loops of 0.2 s last about 20 seconds unless StopFlash ends them.
        HOTween.To(_sprite, TWEEN_TIME,
                   new TweenParms().Prop("color", Color.white).UpdateType(UpdateType.TimeScaleIndependentUpdate).Loops(100, LoopType.Yoyo));
    }

    public void StopFlash()
    {
        HOTween.Kill(_sprite);
        _sprite.color = _originalColor;
    }
}
