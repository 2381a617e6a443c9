/*
 * Drives a child UI2DSprite named Mask with HOTween alpha tweens. Flash(0.9) fades up to half
 * alpha in 0.3 seconds and back to zero in 0.6. Both Flash and FadeOut end in OnComplete, which
 * hides the sprite and raises onFlashComplete. _totalDuration carries the duration from the start
 * call to FadeInComplete.
 */
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class FrontMostMask : MonoBehaviour 
{
    private UI2DSprite _maskSprite;

    private float _totalDuration;

    public delegate void OnFlashComplete();
    public OnFlashComplete onFlashComplete;

    private void Awake()
    {
        BuildObjReference();
    }

    public void BuildObjReference()
    {

        _maskSprite = transform.FindChild("Mask").gameObject.GetComponent<UI2DSprite>();
        _maskSprite.enabled = false;
    }

    public void Flash (float duration) 
	{
        // Killing tweens on the sprite first keeps an earlier chain from completing and firing
        // onFlashComplete during the new one.
        HOTween.Kill(_maskSprite);
        _totalDuration = duration;
        _maskSprite.enabled = true;
        _maskSprite.alpha = 0;
		HOTween.To( _maskSprite, _totalDuration/3, new TweenParms().Prop("alpha", 0.5f).OnComplete(FadeInComplete) );
	}
	public void FadeInComplete() 
	{
        HOTween.To(_maskSprite, _totalDuration*2/3, new TweenParms().Prop("alpha", 0).OnComplete(OnComplete));
	}

    public void FadeOut(float duration)
    {
        HOTween.Kill(_maskSprite);
        _totalDuration = duration;
        _maskSprite.enabled = true;
        _maskSprite.alpha = 0;
        // Completion chains into the flash fade-back, which takes two thirds of this duration.
        HOTween.To(_maskSprite, duration, new TweenParms().Prop("alpha", 1f).OnComplete(FadeInComplete));
    }

    public void OnComplete()
    {
        _maskSprite.alpha = 0;
        _maskSprite.enabled = false;

        if (onFlashComplete != null)
        {
            onFlashComplete();
        }
    }
}
