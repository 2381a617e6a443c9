/*
 * Shows a detail popup for one BodyData: it fills the name, price, description and optional depth
 * labels, shows either a static sprite or an animated body, loads the soil background and lights
 * the rarity icons. Opening and closing slide the NewBody root with its TweenPosition, move the
 * HUD mask to one below the page's panel and restore it afterwards. Awake must build the child
 * references before any ShowInfo call. The isNewInSoil flag chooses the animation state, analytics
 * event names, whether the collection "new" flag is cleared, and whether closing shows the rate
 * reminder or resumes scrolling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewBodyPage : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored, so Instance keeps returning it even if more
    /// exist.
    /// </summary>
    private static NewBodyPage _instance;

    public delegate void OnPageHidden();

    /// <summary>
    /// Raised from Hide and again from HideAfterTween when the page is no longer visible.
    /// </summary>
    public OnPageHidden onPageHidden;

    public bool isVisible;

    public bool isNewInSoil;

    /// <summary>
    /// Body currently shown; set by ShowInfo(BodyData) and read by Hide and the share methods.
    /// </summary>
    public BodyData data;

    private GameObject _bodyRoot;

    private Transform _rarityRoot;

    private UIPanel _panel;

    private UILabel _descriptionLabel;

    private UILabel _nameLabel;

    private UILabel _priceLabel;

    private UILabel _depthDescriptionLabel;

    private UI2DSprite _bodySprite;

    private UI2DSprite _bodyBGSprite;

    [HideInInspector]
    public UIButton closeButton;

    private UIButton facebookShareButton;

    private GameObject _oldBodyPartRest;

    private GameObject _newTagUp;

    private GameObject _newTagBottom;

    /// <summary>
    /// Body held for the delayed ShowInfo, picked up by the parameterless overload when Invoke
    /// fires.
    /// </summary>
    private BodyData _bodyData;

    private string GROUND_ELEMENT_PATH = "Ground/";

    /// <summary>
    /// -1 means no mask order is saved.
    /// </summary>
    private int _maskOriginalOrder = -1;

    private string _screenshotName = "collectionShot.png";

    public static NewBodyPage Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        // References are built in Awake so they exist before any other script can call ShowInfo.
        BuildObjReference();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Children are looked up by name, so any missing child other than Depth makes the .gameObject
    /// access throw.
    /// </summary>
    private void BuildObjReference()
    {
        _bodyRoot = transform.FindChild("NewBody").gameObject;
        _panel = _bodyRoot.GetComponent<UIPanel>();
        _rarityRoot = _bodyRoot.transform.FindChild("Rarity");
        _priceLabel = _bodyRoot.transform.FindChild("Price").gameObject.GetComponent<UILabel>();
        _descriptionLabel = _bodyRoot.transform.FindChild("BodyDescription").gameObject.GetComponent<UILabel>();
        _nameLabel = _bodyRoot.transform.FindChild("BodyName").gameObject.GetComponent<UILabel>();
        _bodyBGSprite = _bodyRoot.transform.FindChild("BodyBG").gameObject.GetComponent<UI2DSprite>();
        _bodySprite = _bodyRoot.transform.FindChild("Body").FindChild("BodySprite").gameObject.GetComponent<UI2DSprite>();
        _oldBodyPartRest = _bodyRoot.transform.FindChild("Body").FindChild("BodyRest").gameObject;
        closeButton = _bodyRoot.transform.FindChild("CloseButton").gameObject.GetComponent<UIButton>();
        facebookShareButton = _bodyRoot.transform.FindChild("FacebookShare").gameObject.GetComponent<UIButton>();

        // Depth is optional; when it is absent the depth label stays null and ShowInfo skips it.
        if (_bodyRoot.transform.FindChild("Depth") != null)
        {
            _depthDescriptionLabel = _bodyRoot.transform.FindChild("Depth").gameObject.GetComponent<UILabel>();
        }

        _newTagUp = _bodyRoot.transform.FindChild("NewTag").gameObject;
        _newTagBottom = _bodyRoot.transform.FindChild("NewTag2").gameObject;
    }

    public void SetMask(float delay)
    {
        // Invoke uses the method name, so after the delay in seconds the parameterless SetMask
        // runs.
        Invoke("SetMask", delay);
    }

    public void SetMask()
    {
        HudController.Instance.mask.isVisible = true;
        // The mask sits one step below the first child's panel, so it draws behind the page; a
        // panel order of 10 gives 9.
        HudController.Instance.mask.sortOrder = transform.GetChild(0).gameObject
            .GetComponent<UIPanel>().sortingOrder - 1;
        HudController.Instance.mask.onMaskPressed = null;
        // Releasing the mask and clicking the close button both end in CloseNewBodyPage; the
        // handler list is cleared first so repeated SetMask calls do not stack handlers.
        HudController.Instance.mask.onMaskReleased = CloseNewBodyPage;
        closeButton.onClick.Clear();
        closeButton.onClick.Add(new EventDelegate(this, "CloseNewBodyPage"));
    }

    public void CloseNewBodyPage()
    {
        HudController.Instance.mask.RevertSortOrder();
        HudController.Instance.mask.isVisible = false;
        Hide();
        closeButton.onClick.Clear();
    }

    public void ShowNewTag(bool isShow)
    {
        _newTagUp.SetActive(isShow);
        _newTagBottom.SetActive(isShow);
    }

    /// <summary>
    /// Invoke target for the delayed overload; it plays the new-body sound and then shows the
    /// stored _bodyData.
    /// </summary>
    public void ShowInfo()
    {
        AudioManager.Instance.Play(AudioManager.ESFXType.NewBody, false);
        ShowInfo(_bodyData);
    }

    public void ShowInfo(BodyData newBody, float delay)
    {
        _bodyData = newBody;
        Invoke("ShowInfo", delay);
    }

    public void ShowInfo(BodyData newBody)
    {
        CollectionButtonController.Instance.Hide();
        data = newBody;
        isVisible = true;
        _bodyRoot.SetActive(true);
        _bodyRoot.GetComponent<TweenPosition>().PlayForward();
        // Saves the mask's current order so Hide can restore it.
        _maskOriginalOrder = HudController.Instance.mask.sortOrder;
        HudController.Instance.mask.sortOrder = _panel.sortingOrder - 1;
        _nameLabel.text = newBody.TEXT_name;
        _priceLabel.text = string.Empty + newBody.sellingPrice;
        _descriptionLabel.text = newBody.TEXT_description;
        if (_depthDescriptionLabel != null)
        {
            _depthDescriptionLabel.text = newBody.TEXT_deep;
        }

        // A body with a static Image uses the plain sprite; otherwise the sprite is hidden and
        // AnimatedBodyController builds the body from img, drawn one step above the panel.
        if (newBody.Image != null)
        {
            _bodySprite.enabled = true;
            _bodySprite.sprite2D = newBody.Image;
            _oldBodyPartRest.SetActive(true);
        }
        else
        {
            _bodySprite.enabled = false;
            _oldBodyPartRest.SetActive(false);
            _bodySprite.gameObject.GetComponent<AnimatedBodyController>().Set(newBody.img);
            _bodySprite.gameObject.GetComponent<AnimatedBodyController>().tailDock.gameObject
                .SetActive(true);
            _bodySprite.gameObject.GetComponent<AnimatedBodyController>()
                .SetDrawingOrder(_panel.sortingOrder + 1);
            // Newly dug bodies play the discover animation, while bodies opened from the
            // collection play the normal one.
            if (isNewInSoil)
            {
                _bodySprite.gameObject.GetComponent<AnimatedBodyController>().SetAnimationState(
                    AnimatedBodyController.EBodyAnimationState.discover);
            }
            else
            {
                _bodySprite.gameObject.GetComponent<AnimatedBodyController>().SetAnimationState(
                    AnimatedBodyController.EBodyAnimationState.normal);
            }
        }

        // Loads Ground/ plus imgSoil; the cast gives null if the asset is missing or is not a
        // Sprite.
        Sprite sprite = Resources.Load(GROUND_ELEMENT_PATH + data.imgSoil, typeof(Sprite)) as Sprite;
        _bodyBGSprite.sprite2D = sprite;
        SetRarity(newBody.Rarity);
        if (isNewInSoil)
        {
            // Length is bodyCount + 1, so with 4 bodies the event records "5".
            AnalyticManager.Instance.LogEvent("Playfield_Newbody_" + data.id, "Length",
                (BodyController.Instance.bodyCount + 1).ToString());
        }

        // Opening a body from the collection clears its "new" mark and updates the hint badge
        // count.
        if (!isNewInSoil && GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Contains(data.id))
        {
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Remove(data.id);
            NewCollectionHint.Instance.RefreshNumber();
        }

        if (FastScrollPanel.Instance != null)
        {
            // Scrolling stays paused while the page is open and is resumed by Hide or
            // HideAfterTween.
            FastScrollPanel.Instance.Pause();
        }
    }

    /// <summary>
    /// Enables the first _rarity icons and disables the rest: with 5 icons and rarity 3, icons 0–2
    /// show and 3–4 hide; 0 or less hides all.
    /// </summary>
    private void SetRarity(int _rarity)
    {
        for (int i = 0; i < _rarityRoot.childCount; i++)
        {
            if (i < _rarity)
            {
                _rarityRoot.GetChild(i).gameObject.GetComponent<UI2DSprite>().enabled = true;
            }
            else
            {
                _rarityRoot.GetChild(i).gameObject.GetComponent<UI2DSprite>().enabled = false;
            }
        }
    }

    public void Hide()
    {
        CollectionButtonController.Instance.Show();
        TutorialController.Instance.Trigger(TutorialController.ETutorialTriggerTiming.NEW_BODY_PAGE_CLOSE,
            null);
        isVisible = false;
        // Only a saved order above zero is restored, and the slot is then reset to -1.
        if (_maskOriginalOrder > 0)
        {
            HudController.Instance.mask.sortOrder = _maskOriginalOrder;
            _maskOriginalOrder = -1;
        }

        _bodyRoot.GetComponent<TweenPosition>().PlayReverse();
        if (onPageHidden != null)
        {
            onPageHidden();
        }

        // A new body with non-empty RateUs text opens the rate reminder, and in that case this
        // method does not resume scrolling.
        if (isNewInSoil && !string.IsNullOrEmpty(data.RateUs))
        {
            RateReminder.Instance.Show();
        }
        else if (FastScrollPanel.Instance != null)
        {
            FastScrollPanel.Instance.Resume();
        }
    }

    /// <summary>
    /// When the page is hidden, the root is deactivated and listeners are notified. When it is
    /// still visible, the panel is refreshed and both buttons are toggled off and on, which re-runs
    /// their OnDisable/OnEnable handlers.
    /// </summary>
    public void HideAfterTween()
    {
        if (!isVisible)
        {
            if (_bodyRoot != null)
            {
                _bodyRoot.SetActive(false);
            }

            if (onPageHidden != null)
            {
                onPageHidden();
            }
        }
        else
        {
            _panel.Refresh();
            closeButton.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(true);
            facebookShareButton.gameObject.SetActive(false);
            facebookShareButton.gameObject.SetActive(true);
        }

        if (FastScrollPanel.Instance != null)
        {
            FastScrollPanel.Instance.Resume();
        }
    }

    public void ShareFacebook()
    {
        // The 2-second input lock covers the 1-second wait before sharing.
        InputController.Instance.LockInput(2f);
        Debug.Log("Try share facebook");
        // The screenshot file is not written by the time this call returns, so the share runs
        // later through Invoke.
        Application.CaptureScreenshot(_screenshotName);
        Invoke("DelayShareFB", 1f);
        if (isNewInSoil)
        {
            AnalyticManager.Instance.LogEvent("Playfield_Newbody_Fb", "Body ID", data.id);
        }
        else
        {
            AnalyticManager.Instance.LogEvent("Collection_Info_Fb", "Body ID", data.id);
        }
    }

    public void DelayShareFB()
    {
        ScreenShotController.NativeAndroidShare(Application.persistentDataPath + "/" + _screenshotName, string.Empty);
    }

    /// <summary>
    /// Logs the error when one is given, otherwise the returned object if it is not null.
    /// </summary>
    public void OnShareFBFinished(string err, object obj)
    {
        Debug.Log("OnPostImageFinished");
        if (!string.IsNullOrEmpty(err))
        {
            Debug.Log("Error: " + err);
        }
        else if (obj != null)
        {
            Debug.Log("Object: " + obj);
        }
    }

    public void ShareTwitter()
    {
        InputController.Instance.LockInput(2f);
        Debug.Log("Try share twitter");
        Application.CaptureScreenshot(Application.persistentDataPath + "/" + _screenshotName);
        // Twitter waits 0.5 seconds, then reads the screenshot bytes from persistentDataPath.
        Invoke("DelayShareTwitter", 0.5f);
        if (isNewInSoil)
        {
            AnalyticManager.Instance.LogEvent("Playfield_Newbody_Twitter", "Body ID", data.id);
        }
        else
        {
            AnalyticManager.Instance.LogEvent("Collection_Info_Twitter", "Body ID", data.id);
        }
    }

    public void DelayShareTwitter()
    {
        Debug.Log("DelayShareTwitter");
        string text = LocalizationManager.Instance.GetText("Share_Newbody_Twitter");
        byte[] image = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + _screenshotName);
        // Posts the localized share text together with the raw image bytes.
        Twitter.Instance.AndroidShare(text, image);
    }
}
