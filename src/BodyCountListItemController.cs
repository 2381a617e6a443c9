using UnityEngine;

/// <summary>
/// Holds references for one creature count row built by BodyGrowHint.
/// </summary>
public class BodyCountListItemController : MonoBehaviour {
  public SpriteRenderer bodyPic;
  public UILabel countLabel;
  // Use this for initialization
  void Start () {
  }

}
