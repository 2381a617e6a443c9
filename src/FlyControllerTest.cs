/*
 * Test driver that launches feeds through the FeedController on the same object. Setting
 * IsGenerateFly starts a loop that picks uniformly from all feed data and reschedules itself after
 * a random wait between the two interval fields. A weighted variant treats _rarityList as
 * cumulative thresholds against a dice roll up to _totalRarity.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlyControllerTest : MonoBehaviour {
    public float MIN_GENERATE_INTERVAL = 0.2f;
    public float MAX_GENERATE_INTERVAL = 1.0f;

    public List<string> FlyNameList;

    private FeedController _controller;

    public bool IsGenerateFly;

    // Use this for initialization
    void Start() {
        _controller = gameObject.GetComponent<FeedController>();
    }

    // Update is called once per frame
    void Update() {
        if (IsGenerateFly) {
            IsGenerateFly = false;
            RandomlyGenerateFly();
        }
    }

    public void RandomlyGenerateFly() {
        // The integer Range excludes its maximum, so every index in the list can be chosen.
        int i = UnityEngine.Random.Range(0, GameDataCenter.Instance.FeedData.FeedDataList.Count);
        FeedData data = GameDataCenter.Instance.FeedData.FeedDataList[i];

        _controller.GenerateFly(data);

        float interval = UnityEngine.Random.Range(MIN_GENERATE_INTERVAL, MAX_GENERATE_INTERVAL);

        Invoke("RandomlyGenerateFly", interval);
    }

    private List<float> _rarityList = new List<float>();
    private float _totalRarity;
    private bool isRarityListBuilt;

    public void RandomGenerateFlyWithWeighting() {
        if (!isRarityListBuilt) {
            BuildRarityList();
        }

        // The first entry whose value is at least the dice is used; if no entry matches, nothing
        // spawns and the loop is not rescheduled.
        float dice = UnityEngine.Random.Range(0.0f, _totalRarity);

        for (int i = 0; i < _rarityList.Count; i++) {
            if (dice <= _rarityList[i]) {
                FeedData data = GameDataCenter.Instance.FeedData.FeedDataList[i];

                _controller.GenerateFly(data);

                float interval = UnityEngine.Random.Range(MIN_GENERATE_INTERVAL, MAX_GENERATE_INTERVAL);

                Invoke("RandomGenerateFlyWithWeighting", interval);

                break;
            }
        }
    }

    private void BuildRarityList() {
        isRarityListBuilt = true;
    }

    public void RandomlyGenerateFlyFromTable() {
        
    }
}
