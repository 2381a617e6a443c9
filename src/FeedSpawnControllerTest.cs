using UnityEngine;

/// <summary>
/// Inspector test hook. Setting IsFetchFeedPackData fetches a pack on the next frame.
/// </summary>
public class FeedSpawnControllerTest : MonoBehaviour {
    public bool IsFetchFeedPackData;
    public int FeedPackIndex;

    FeedSpawnController _controller;

    public GameObject targetButton;

    // Use this for initialization
    void Start() {
        _controller = gameObject.GetComponent<FeedSpawnController>();
    }

    // Update is called once per frame
    void Update() {
        if (IsFetchFeedPackData) {
            IsFetchFeedPackData = false;

            // A negative index loads the pack currently saved in the Bribelix data instead of a list
            // entry.
            if(FeedPackIndex >= 0) {
                _controller.FetchFeedPack(GameDataCenter.Instance.FeedPackData.feedPackList[FeedPackIndex]);
            }
            else {
                _controller.FetchCurrentBribelixFeedPack();
            }
        }
    }

    public void StartSpawnTest() {
        if(!IsFetchFeedPackData) {
            IsFetchFeedPackData = true;
            targetButton.SetActive(false);
        }
    }
}
