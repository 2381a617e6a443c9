/*
 * Counts a UILabel's integer from its current text to a new value while a TweenScale pops the
 * label. SetNumber parses the label text and picks a per-tick step so the count takes about
 * Duration seconds. SetNext is then invoked every TickInterval until it reaches or passes the
 * target. At that point it shows the exact target, plays the tween in reverse, and raises
 * onSetFinished once the tween has had its duration to finish. The label must hold parseable
 * integer text and must sit on a GameObject that also has a TweenScale.
 */
using UnityEngine;

public class BiDirectionAnimationNumber : MonoBehaviour {
    public delegate void OnSetFinished();
    public OnSetFinished onSetFinished;

    private UILabel _label;
    private TweenScale _tweener;

    private int _originalNumber;
    private int _targetNumber;
    private int _currentNumber;
    private int NumberPerTick = -3;
    public float TickInterval = 0.05f;
    public float Duration = 1.5f;

    public bool isTest;
    public int testNumber;

    void Awake()
    {
        _label = gameObject.GetComponent<UILabel>();
        _tweener = gameObject.GetComponent<TweenScale>();
        _tweener.enabled = false;
        transform.localScale = Vector3.one;
    }

    void Update()
    {
        if (isTest)
        {
            isTest = false;
            SetNumber(testNumber);
        }
    }

    public void SetNumber(int newNumber)
    {
        CancelInvoke("SetNext");

        transform.localScale = _tweener.from;
        _tweener.enabled = true;
        _tweener.ResetToBeginning();
        _tweener.PlayForward();

        _originalNumber = int.Parse(_label.text);
        _currentNumber = _originalNumber;
        _targetNumber = newNumber;
        float diff = (float)newNumber - (float)_originalNumber;

        // With the defaults of 1.5 s and 0.05 s there are 30 ticks, so counting from 0 to 100
        // gives a step of (int)3.33 = 3.
        NumberPerTick = (int)(diff / (Duration / TickInterval));
        // A truncated step of 0 becomes ±1, so small changes still move. With no change at all the
        // step is 1, and the first tick already passes the target.
        if (NumberPerTick == 0)
        {
            if (diff >= 0)
            {
                NumberPerTick = 1;
            }
            else
            {
                NumberPerTick = -1;
            }
        }

        Debug.Log("SetNumber: " + newNumber + "; " + diff + "; " + NumberPerTick);

        InvokeRepeating("SetNext", 0f, TickInterval);
    }

    public void SetNext()
    {
        _currentNumber += NumberPerTick;
        if ((NumberPerTick < 0 && _currentNumber <= _targetNumber)
            || (NumberPerTick > 0 && _currentNumber >= _targetNumber))
        {
            CancelInvoke("SetNext");

            transform.localScale = _tweener.to;
            _tweener.PlayReverse();
            _label.text = "" + _targetNumber;
            Invoke("SetNumberFinished", _tweener.duration);
        }
        else
        {
            _label.text = "" + _currentNumber;
        }
    }

    public void SetNumberFinished()
    {
        if(onSetFinished != null)
        {
            onSetFinished();
        }
    }
}
