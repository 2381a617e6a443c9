/*
 * Holds a shared, publicly writable map from string keys to BodyCutBonus; the first instance
 * becomes Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboBonusManager : MonoBehaviour {
  private static ComboBonusManager _instance;
  public static ComboBonusManager Instance {
    get {
      return _instance;
    }
  }

  public Dictionary<string, BodyCutBonus> bodyBonusDict = new Dictionary<string, BodyCutBonus> ();

  private void Awake() {
    if (_instance == null) _instance = this;
  }
}
