/*
 * Plays a slot-machine style reveal of an integer on the UILabel, working from the rightmost digit
 * to the leftmost. SetNumber resets the state and starts AnimateNextNumber, which runs once every
 * 0.5 s. On each step it locks one more trailing digit into _fixedString, and AnimateNumber,
 * running every 0.05 s, shows a cycling digit in front of it. For 345 the display goes from a lone
 * cycling digit, to a cycling digit plus "5", to a cycling digit from 0 to 2 plus "45", and
 * finally to "345". After that the onAnimationEnd callback fires.
 */
using UnityEngine;

public class AnimationNumberText : MonoBehaviour {

    public delegate void OnAnimationEnd();
    public OnAnimationEnd onAnimationEnd;

    private UILabel _label;

    private string _numberString = string.Empty;
    private string _fixedString = string.Empty;
    /// <summary>
    /// Starts at -1 so that the first increment in AnimateNextNumber gives 0 locked digits.
    /// </summary>
    private int _fixedCount = -1;

    private int _currentDigit;
    private int _currentDigitMax = 10;
    private int _total;

    private const float DURATION_PER_NUMBER = 0.5f;
    private const float CHANGE_NUMBER_INTERVAL = 0.05f;
    //test
    public bool isTest;
    public int testNumber = 10;

    void Awake()
    {
        _label = gameObject.GetComponent<UILabel>();
    }

    public void SetNumber(int targetNumber)
    {
        _total = targetNumber;
        _numberString = string.Empty + targetNumber;
        _fixedString = string.Empty;
        _fixedCount = -1;
        _currentDigitMax = 10;

        _label.text = string.Empty;

        AnimateNextNumber();
    }

    void AnimateNumber()
    {
        _label.text = string.Empty + _currentDigit + _fixedString;
        
        _currentDigit++;
        if (_currentDigit >= _currentDigitMax)
        {
            _currentDigit = 0;
        }
    }

    void AnimateNextNumber()
    {
        // Cancels the pending invokes so that a new SetNumber call mid-animation does not leave an
        // older timer running alongside the new one.
        CancelInvoke("AnimateNumber");
        CancelInvoke("AnimateNextNumber");

        _fixedCount++;
        if (_fixedCount == _numberString.Length)
        {
            _label.text = _numberString;
            if(onAnimationEnd != null)
            {
                onAnimationEnd();
            }
            return;
        }

        if (_fixedCount != 0)
        {
            _fixedString = _numberString.Substring(_numberString.Length - _fixedCount, _fixedCount);
            if (_fixedCount == _numberString.Length - 1)
            {
                // Once only the leading digit is still cycling, the cycle is capped below that
                // digit, so a leading 1 leaves only 0 cycling.
                _currentDigitMax = int.Parse(_total.ToString().Substring(0, 1));
                if (_currentDigit >= _currentDigitMax)
                {
                    _currentDigit = 0;
                }
            }
            else
            {
                _currentDigitMax = 10;
            }
            Debug.Log("_currentDigitMax: " + _currentDigitMax);
        }

        InvokeRepeating("AnimateNumber", 0, CHANGE_NUMBER_INTERVAL);

        Invoke("AnimateNextNumber", DURATION_PER_NUMBER);
    }

    // Update is called once per frame
    void Update () {
        if (isTest)
        {
            isTest = false;
            SetNumber(testNumber);
        }
    }
}
