using UnityEngine;

/// <summary>
/// Placeholder behaviour for the in-app purchase scroll view.
/// </summary>
public class IAPScrollViewController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
