/*
 * Shows a localized string on a UILabel, a TextMesh or both on the same object, after applying a
 * list of substitutions. Start sets the text once, and SetText can be called again to refresh it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ReplaceTextPair
{
    public string OldString = string.Empty;
    public string NewString = string.Empty;
}

public class LocalizedText : MonoBehaviour {
	
	public string TextID;
	public List<ReplaceTextPair> replaceList;
	
	private UILabel _label;
    private TextMesh _textMesh;
	
	// Use this for initialization
	private void Awake ()
	{
		_label = this.gameObject.GetComponent<UILabel>();
	    _textMesh = this.gameObject.GetComponent<TextMesh>();
	}

	private void Start()
	{
		SetText();
	}

	public void SetText()
	{
	    string text = LocalizationManager.Instance.GetText(TextID);
	    if (replaceList != null)
        {
            for (int i = 0; i < replaceList.Count; ++i)
            {
                // A literal NewString is inserted directly. A NewString that starts with "#" is a
                // key into the manager's variable dictionary, and an unknown key leaves the text
                // unchanged. Pairs apply in list order, so later pairs see the results of earlier
                // ones.
                if (!replaceList[i].NewString.StartsWith("#"))
                {
                    text = text.Replace(replaceList[i].OldString, replaceList[i].NewString);
                }
                else if (LocalizationManager.Instance.variableReplaceDict.ContainsKey(replaceList[i].NewString))
                {
                    text = text.Replace(replaceList[i].OldString, LocalizationManager.Instance.variableReplaceDict[replaceList[i].NewString]);
                }
            }
        }

        if (_label != null)
        {
            _label.text = text;
        }

        if (_textMesh != null)
        {
            _textMesh.text = text;
        }
	}
}
