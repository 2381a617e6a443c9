using UnityEngine;

/// <summary>
/// Has no behaviour yet; both Unity callbacks are empty.
/// </summary>
public class TutorialFixedDataFetcher : MonoBehaviour {

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
