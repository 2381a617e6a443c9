/*
 * Shows head effects: Awake makes the first instance the shared one and maps each effect name to a
 * child object with that exact name. SetSFX starts an effect and FinishSFX ends it. Only ICE uses
 * a child object, and it needs a child named "ICE". The other kinds only show a localized warning
 * in a fixed colour. Setting isTest in the inspector fires testType once on the next frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BribelixHeadSFX : MonoBehaviour {
  private static BribelixHeadSFX _instance;
  public BribelixHeadSFX.EHeadSFX testType;
  public bool isTest;

  public enum EHeadSFX {
    ICE,
    MUSHROOM,
    RUBY,
    FASTGROW,
    MAX
  }

  Dictionary<string, GameObject> _SFXDict = new Dictionary<string, GameObject> ();

  public static BribelixHeadSFX Instance {
    get {
      return _instance;
    }
  }
  private void Awake() {
    // The first instance stays the shared one; later instances still build their own map.
    if (_instance == null) _instance = this;
    BuildSFXDict ();
  }
  private void Update() {
    if (isTest) {
      isTest = false;
      SetSFX(testType, null);
    }
  }
  private void BuildSFXDict() {
    // MAX only counts the kinds, so indexes 0 to 3 are checked.
    for (int i =0; i<(int)EHeadSFX.MAX; i++) {
      // A missing child is skipped, so the map can lack that key.
      if (transform.FindChild(((EHeadSFX)i).ToString()) != null) 
        _SFXDict[((EHeadSFX)i).ToString()] = transform.FindChild(((EHeadSFX)i).ToString()).gameObject;
    }
  }
  /// <summary>
  /// Only ICE reads param.
  /// </summary>
  public void SetSFX(EHeadSFX sfxType, Hashtable param = null) {
    
    switch (sfxType) {
    case EHeadSFX.ICE:
      StartIce(param);
      break;
    case EHeadSFX.MUSHROOM:
      WarningController.Instance.ShowWarningMsg(LocalizationManager.Instance.GetText("Food_Mushroom"), Color.magenta);
      break;
    case EHeadSFX.RUBY:
      WarningController.Instance.ShowWarningMsg(LocalizationManager.Instance.GetText("Food_Ruby"), Color.red);
      break;
    case EHeadSFX.FASTGROW:
      WarningController.Instance.ShowWarningMsg(LocalizationManager.Instance.GetText("Food_FastGrow"), Color.red);
      break;
    }
  }
  public void FinishSFX(EHeadSFX sfxType, Hashtable param = null) {
    
    switch (sfxType) {
    case EHeadSFX.ICE:
      EndIce();
      break;
    case EHeadSFX.MUSHROOM:
      break;
    case EHeadSFX.RUBY:
      break;
    }
  }

  #region Icy
  private void StartIce(Hashtable param) {
    Debug.Log ("StartIce");
    _SFXDict [EHeadSFX.ICE.ToString()].SendMessage("Cast", param, SendMessageOptions.DontRequireReceiver);
  }

  private void EndIce() {
    // Unlike Cast, this uses default options, so Unity reports an error if nothing handles Finish.
    _SFXDict [EHeadSFX.ICE.ToString()].SendMessage("Finish");
  }
  #endregion
}
