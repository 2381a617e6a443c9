/*
 * Shows one leaderboard row built from a FacebookLeaderboardUser: the player's name, a score with
 * a unit suffix, a rank and a square profile picture. Awake finds the optional child labels and
 * the required "Pic" texture. SetData must run before RefreshByData, which copies id, score and
 * name into those labels and then asks for the picture. The picture is read from a cache on
 * FacebookLeaderBoardFriendUI.Instance shared by all rows, or downloaded and added to it. A
 * repeating check keeps requesting the picture until OnImageLoaded has accepted a texture.
 */
using UnityEngine;
using System.Collections;

public class FacebookFriendUI : MonoBehaviour 
{
    /// <summary>
    /// Seconds between repeated picture checks once the first check has fired.
    /// </summary>
    private const float CHECK_REQUEST_INTERVAL = 20f;

    /// <summary>
    /// Used as both height and width in the picture url, so the picture is requested square.
    /// </summary>
    public static int PROFILE_PIC_WIDTH = 100;
    public static int PROFILE_PIC_MARGIN = 20;

    private UILabel _userNameLabel;
    private UILabel _scoreLabel;
    private UILabel _rankLabel;
    public UITexture _imageTexture;

    private string _userID = string.Empty;
    private int _score;
    private int _rank;
    /// <summary>
    /// Set only by OnImageLoaded once a non-null texture is shown; cleared by RequestImage. The
    /// repeating check stops when this is true.
    /// </summary>
    public bool isImageLoaded = false;
    public string url;

    public FacebookLeaderboardUser _userData;

    // --------------------------------------------------
    // Public accessors
    // --------------------------------------------------
    public string userID
    {
        get { return _userID; }
        set { _userID = value; }
    }
    
    public int score
    {
        get { return _score; }
        set 
        {
            _score = value; 
            // The text is rewritten only while the label exists and is enabled, so a score set
            // while it is hidden is stored in _score but keeps the older text until score is set
            // again.
            if(_scoreLabel != null && isScoreVisible)
            {
                _scoreLabel.text = string.Empty + value + "[sub]" + GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure + "[/sub]";
            }
        }
    }

    public int rank
    {
        get { return _rank; }
        set 
        {
            // Without a rank label the value is not stored either, and rank keeps returning its
            // previous value.
            if(_rankLabel == null) return;
            _rank = value; 
            _rankLabel.text = string.Empty + _rank;
        }
    }

    public bool isScoreVisible
    {
        get
        {
            // A row without a "Score" child counts as hidden, which also stops the score setter
            // from writing text.
            if(_scoreLabel == null) return false;
            return _scoreLabel.enabled;
        }

        set
        {
            if(_scoreLabel != null)
            {
                _scoreLabel.enabled = value;
            }
        }
    }

    public string userName 
    {
        get 
        {
            if(_userNameLabel != null)
            {
                return _userNameLabel.text;
            }
            else
            {
                return string.Empty;
            }

        }
        set 
        {
            if(_userNameLabel != null)
            {
                _userNameLabel.text = value;
            }
        }
    }

    // --------------------------------------------------
    // Init
    // --------------------------------------------------
    void Awake () 
    {
        // "UserName", "Score" and "Rank" are optional and their setters skip missing labels, but
        // "Pic" is looked up without a check, so a row needs that child.
        if(transform.FindChild("UserName") != null)
        {
            _userNameLabel = transform.FindChild("UserName").gameObject.GetComponent<UILabel>();
        }

        if(transform.FindChild("Score") != null)
        {
            _scoreLabel = transform.FindChild("Score").gameObject.GetComponent<UILabel>();
        }

        if(transform.FindChild("Rank") != null)
        {
            _rankLabel = transform.FindChild("Rank").gameObject.GetComponent<UILabel>();
        }

        _imageTexture = transform.FindChild("Pic").GetComponent<UITexture>();
    }

    public void SetData(FacebookLeaderboardUser data)
    {
        _userData = data;
    }

    /// <summary>
    /// Needs SetData first, since every value comes from _userData. The score is unboxed straight
    /// to int, so the "MAX_LENGTH" entry must hold a boxed int.
    /// </summary>
    public void RefreshByData()
    {
        userID = _userData.userData.id;
        score = (int)_userData.record.scoreRecord["MAX_LENGTH"];
        userName = _userData.userData.name;

        RequestImage();
    }

    // --------------------------------------------------
    // Image
    // --------------------------------------------------
    public void RequestImage()
    {
        isImageLoaded = false;
        // With the default width of 100 the query ends in height=100&width=100. The full url is
        // also the cache key in fetchImageAtUrl.
        url = "https://graph.facebook.com/" + userID + "/picture?type=square&height=" + PROFILE_PIC_WIDTH + "&width=" + PROFILE_PIC_WIDTH;
        Debug.Log("RequestImage of " + userID + " of url " + url + " active? " + gameObject.activeInHierarchy + ":" + name);
        // Coroutines can't start on an inactive object, so the row activates itself and retries
        // after half a second instead of fetching now.
        if(gameObject.activeInHierarchy == false)
        {
            gameObject.SetActive(true);
            Debug.Log("RequestImage failed: not active yet! retry in 0.5...");
            Invoke("RequestImage", 0.5f);
            return;
        }

        StartCoroutine(fetchImageAtUrl(url));

        // First check after 40 seconds, then every CHECK_REQUEST_INTERVAL seconds. Each call adds
        // another repeating invoke; CheckImageRequest cancels all of them once a picture is shown.
        InvokeRepeating("CheckImageRequest", 40f, CHECK_REQUEST_INTERVAL);
    }

    public void CheckImageRequest()
    {
        if(isImageLoaded == true)
        {
            CancelInvoke("CheckImageRequest");
            return;
        }

        Debug.Log("Seems not responding. request again: " + url);
        // A fresh fetch of the same url is started; if an earlier one still finishes,
        // OnImageLoaded drops the second texture because isImageLoaded is already true.
        StopCoroutine(fetchImageAtUrl(url));
        StartCoroutine(fetchImageAtUrl(url));
    }

    public IEnumerator fetchImageAtUrl(string url)
    {

        if (FacebookLeaderBoardFriendUI.Instance.fbProfilePicCache.ContainsKey(url)) 
        {
            OnImageLoaded(FacebookLeaderBoardFriendUI.Instance.fbProfilePicCache[url]);
            // Cache found so dont need to get it from the server or set the last call
            yield break;
        }
        
        // If not we want to start the process of sending the request
        WWW www = new WWW(url);

        yield return www; // This allows the code to run in the background and we continue to draw the game
        
        // On a failed download the cache is left alone and isImageLoaded stays false, so the
        // repeating check will request again.
        if (!string.IsNullOrEmpty(www.error)) 
        { 
            Debug.Log("Error attempting to load profile image: " + www.error);
            yield break;
        }
        
        // Add it to the cache so we can re-use it and store it in memory
        FacebookLeaderBoardFriendUI.Instance.fbProfilePicCache[url] = www.texture;

        OnImageLoaded(www.texture);     
    }

    public void OnImageLoaded(Texture2D tex)
    {
        // Only the first accepted texture is shown; later results from repeated requests are
        // ignored.
        if (isImageLoaded == true) return;

        if(tex == null)
        {
            Debug.Log("OnImageLoaded failed");
            return;
        }
        
        Debug.Log("OnImageLoaded: " + tex.width + "x" + tex.height);

        isImageLoaded = true;
        _imageTexture.mainTexture = tex;
    }

    public void OnPress()
    {
        // Clears any close handler left by an earlier caller before opening the panel for this
        // row's user and picture.
        FacebookUserInfoDetailPanel.Instance.onPanelClosed = null;
        FacebookUserInfoDetailPanel.Instance.Show(_userData.userData.id, _imageTexture);
    }

    /// <summary>
    /// Only the children are toggled, so this component stays active and its coroutine and
    /// repeating checks keep running while the row is hidden.
    /// </summary>
    public void Hide()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
