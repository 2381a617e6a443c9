/*
 * Moves this object to the ground tile for the stored length record, tweening its position over
 * 0.5 seconds. SetToNewRecord runs on a new body-length record and when save data finishes
 * loading. When a Facebook helper is assigned, it also submits a score.
 */
using Socializations;
using Holoville.HOTween;
using UnityEngine;

public class BestIndicatorController : MonoBehaviour
{
    public FacebookHelper facebookHelper;
    public bool isTestSet;
    public int testSetLength;

    private void Start()
    {
        // Removing the handler before adding it keeps a single subscription on each event.
        BodyController.Instance.onBodyLengthNewRecord -= SetToNewRecord;
        BodyController.Instance.onBodyLengthNewRecord += SetToNewRecord;
        SaveDataCenter.Instance.onLoadComplete -= SetToNewRecord;
        SaveDataCenter.Instance.onLoadComplete += SetToNewRecord;
    }

    private void Update()
    {
        if (isTestSet)
        {
            // The flag is cleared first, so setting it in the inspector triggers only one move to
            // testSetLength.
            isTestSet = false;
            MoveToLength(testSetLength);
        }
    }

    public void SetToNewRecord()
    {
        if (facebookHelper != null)
        {
            // The submitted score is the record plus one, and the response callback does nothing.
            facebookHelper.SubmitNewScore(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord + 1, (response) =>
            {
            });
        }
        MoveToLength(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord);
    }


    public void MoveToLength(int newLength)
    {
        Vector3 pos = GroundController.Instance.GetSoilFromLength(newLength).transform.position;
        HOTween.To(transform, 0.5f, new TweenParms().Prop("position", pos));
    }
}
