/*
 * Looks up a text by key in a dictionary, returning an empty string when the key is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextDataCenter : MonoBehaviour {

	private Dictionary<string,string> _textDict;
	private TextDataCenter _instance;
	
	public TextDataCenter Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		if(_instance == null)
			_instance = this;
	}

	public string GetText(string key)
	{
		if(_textDict.ContainsKey(key))
		{
			return _textDict[key];
		}

		return string.Empty;
	}

}
