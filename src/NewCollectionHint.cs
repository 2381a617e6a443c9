/*
 * Keeps a badge that shows how many bodies are still marked new in newCollectionID. RefreshNumber
 * shows or hides the badge and raises goTweenNumber when the shown count changes. The scale pulse
 * waits until LengthLabelLevelUpTween raises onTweenFinish.
 */
using System;
using UnityEngine;

public class NewCollectionHint : MonoBehaviour
{
    public static NewCollectionHint _instance;

    public UI2DSprite BGSprite;

    public UILabel NumberLabel;

    public TweenScale tweenScale;

    /// <summary>
    /// Set by RefreshNumber and cleared by OnTweenFinished, so each change pulses at most once.
    /// </summary>
    private bool goTweenNumber;

    public static NewCollectionHint Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        LengthLabelLevelUpTween.Instance.onTweenFinish += OnTweenFinished;
    }

    public void OnCollectionChanged(int number)
    {
    }

    public void RefreshNumber()
    {
        if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Count > 0)
        {
            BGSprite.enabled = true;
            NumberLabel.enabled = true;
            // The label text is compared with the count as strings; a label showing "3" with a
            // count of 4 sets the flag.
            if (string.Compare(NumberLabel.text,
                    GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Count.ToString()) !=
                0)
            {
                Debug.Log("Refresh number: " + NumberLabel.text + " -> " +
                          GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Count);
                goTweenNumber = true;
            }

            NumberLabel.text = string.Empty + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Count;
        }
        else
        {
            // With an empty list both parts are hidden but the old text stays, so if the same
            // number comes back no pulse is flagged.
            BGSprite.enabled = false;
            NumberLabel.enabled = false;
        }
    }

    public void OnTweenFinished()
    {
        Debug.Log("OnTweenFinished: " + goTweenNumber);
        if (goTweenNumber)
        {
            goTweenNumber = false;
            if (tweenScale != null)
            {
                // The scale is snapped to the start value and the tween is rewound before playing,
                // so the pulse always starts from the same size.
                tweenScale.transform.localScale = tweenScale.from;
                tweenScale.enabled = true;
                tweenScale.ResetToBeginning();
                tweenScale.PlayForward();
            }
        }
    }
}
