/*
 * Singleton on-screen debug text; the first instance to wake is kept. Start looks up the UILabel
 * on the child named "Label". Set replaces the text, Append logs and adds a new line, and Clear
 * empties it.
 */
using UnityEngine;

public class DebugLabel : MonoBehaviour {
    public static DebugLabel Instance{ 
        get{
            return _instance;
        }
    }

    private static DebugLabel _instance;

    private UILabel _textLabel;

    void Awake () {
        if(_instance == null){
            _instance = this;
        }
    }
	
    void Start(){
        BuildObjReference();
    }

    private void BuildObjReference()
    {
        _textLabel = transform.FindChild("Label").gameObject.GetComponent<UILabel>();
    }

    public void Set(string text)
    {
        _textLabel.text = text;
    }

    public void Append(string text)
    {
        Debug.Log(text);
        _textLabel.text += "\n" + text;
    }

    public void Clear()
    {
        _textLabel.text = string.Empty;
    }
}
