using UnityEngine;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

public class LocalizationManager : MonoBehaviour {

	private static LocalizationManager _instance;

	public enum ELanguageSelect
	{
		English = 0,
		Chinese_Trad = 1,
		Chinese_Simp,
		Koeran,
		Japanese,
		MAX
	}

	public Dictionary<ELanguageSelect, Dictionary<string, string>> _allTextDict;

	public ELanguageSelect locale;
		
	//Key 的修改參數
	public Dictionary<string, string> variableReplaceDict = new Dictionary<string, string>();

	public List<LocalizationRow> rawDatarow;
	
	public static LocalizationManager Instance
	{
		get{return _instance;}
	}
	
	void Awake ()
	{		
		if (_instance == null)
			_instance = this;

		BuildDataDict ();

		
#if !UNITY_EDITOR && UNITY_ANDROID
		//idk why using java.util.locale will crash in editor
		using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
		using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
		{
			string systemLanguage = obj_Locale.Call<string>("getDisplayLanguage");
			Debug.Log("systemLanguage: "+systemLanguage + "; locale? "+obj_Locale.Call<string>("toString"));
			//遊戲僅支援簡繁中文,unity皆判定為zh,但locale會給出兩個
			string nowLocale = obj_Locale.Call<string>("toString");
			switch (nowLocale)
			{
			case "zh_TW":
				locale = LocalizationManager.ELanguageSelect.Chinese_Trad;
				break;
			case "zh_CN":
				locale = LocalizationManager.ELanguageSelect.Chinese_Simp;
				break;
			default:
				locale = GetSystemLanguageFallback();
				break;
			}
		}
#endif
	}

	public ELanguageSelect GetSystemLanguageFallback ()
	{
		switch (Application.systemLanguage)
		{
		case SystemLanguage.Korean:
			return LocalizationManager.ELanguageSelect.Koeran;
		case SystemLanguage.Japanese:
			return LocalizationManager.ELanguageSelect.Japanese;
		default:
			return LocalizationManager.ELanguageSelect.English;
		}
	}

	void Start () 
	{
		Debug.Log ("Locale: "+ locale);
	}

	[ExecuteInEditMode]
	public void SetText(List<LocalizationRow> inputStringList)
	{
		rawDatarow = inputStringList;
	}

	public void BuildDataDict()
	{
		_allTextDict = new Dictionary<ELanguageSelect, Dictionary<string, string>>();
		_allTextDict [ELanguageSelect.English] = new Dictionary<string, string>();
		_allTextDict [ELanguageSelect.Chinese_Trad] = new Dictionary<string, string>();
		_allTextDict [ELanguageSelect.Chinese_Simp] = new Dictionary<string, string>();
		_allTextDict [ELanguageSelect.Japanese] = new Dictionary<string, string>();
		_allTextDict [ELanguageSelect.Koeran] = new Dictionary<string, string>();

		for (int i=0; i<rawDatarow.Count; i++) 
		{
			_allTextDict[ELanguageSelect.English][rawDatarow[i].ID] = rawDatarow[i].English;
			_allTextDict[ELanguageSelect.Chinese_Trad][rawDatarow[i].ID] = rawDatarow[i].Chinese_Trad;
			_allTextDict[ELanguageSelect.Chinese_Simp][rawDatarow[i].ID] = rawDatarow[i].Chinese_Simp;
			_allTextDict[ELanguageSelect.Japanese][rawDatarow[i].ID] = rawDatarow[i].Japanese;
			_allTextDict[ELanguageSelect.Koeran][rawDatarow[i].ID] = rawDatarow[i].Korean;
		}
	}

	public string GetText(string id)
	{
		if (!_allTextDict.ContainsKey(locale))
		{
			return string.Empty;
		}
		if (!_allTextDict[locale].ContainsKey(id))
		{
			return string.Empty;
		}

		string newline = string.Empty+'\n';
		return _allTextDict[locale][id]
            .Replace("\n", newline)
			.Replace(@"\n", newline)
			.Replace("/n", newline)
			.Replace("%T", GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name)
			.Replace("(url)", "http://download.example/app");
	}

}



[System.Serializable]
public class LocalizationRow
{
	public string ID;
	public string English;
	public string Chinese_Trad;
	public string Chinese_Simp;
	public string Korean;
	public string Japanese;
}
