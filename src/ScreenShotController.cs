/*
 * Captures targetCamera into a 160 by 284 texture, saves it as a PNG under persistentDataPath,
 * shows it in the preview and shares the saved file. Show hides root and shows the frame. After
 * 0.1 seconds DelayShot plays the shutter sound and captures, and after another 0.1 seconds
 * DelayShow swaps the frame back out. The share methods read the file TakeShot wrote, so a capture
 * must come first. Setting isTakeShot makes the next Update capture once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScreenShotController : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Awake becomes the singleton; later instances don't replace it.
    /// </summary>
    private static ScreenShotController _instance;

    public List<GameObject> objToBeDisabledWhileCapturing;
    public Camera mainScreenCamera;
    public GameObject root;
    public GameObject frame;
    public UITexture preview;
    public UILabel nameLabel;


    public bool isTakeShot = false;
    /// <summary>
    /// Blocks repeated Show calls until Hide clears it.
    /// </summary>
    private bool _isShow = false;

    public Camera targetCamera;
    public int offsetX;
    public int offsetY;
    public int readOffsetX;
    public int readOffsetY;
    public int textureX;
    public int textureY;
    public int rtX;
    public int rtY;
    public int rw;
    public int rh;

    /// <summary>
    /// Fixed capture size copied into rw and rh on every shot.
    /// </summary>
    private int WIDTH = 160;
    private int HEIGHT = 284;
    public int resWidth = 400;
    public int resHeight = 300;

    private List<GameObject> _objToBeReDisplayed = new List<GameObject>();

    private static string SHARE_PIC_NAME = "ScreenShotRT.png";

    public static ScreenShotController Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Update()
    {
        if (isTakeShot)
        {
            isTakeShot = false;
            TakeShot(SHARE_PIC_NAME);
        }
    }

    public void Show()
    {
        if (_isShow) return;        //프레임 그려지는 중...

        // Logged length is bodyCount plus one.
        AnalyticManager.Instance.LogEvent("Press_Icon_Screenshot", "Length", (BodyController.Instance.bodyCount + 1).ToString());

        _isShow   = true;
        root.SetActive(false);
        frame.SetActive(true);
        nameLabel.text = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name;
        Invoke("DelayShot", 0.1f);
    }

    public void DelayShot()
    {
        AudioManager.Instance.Play(AudioManager.ESFXType.CameraShot, false);
        TakeShot(SHARE_PIC_NAME);
        Invoke("DelayShow", 0.1f);
    }

    public void DelayShow()
    {
        frame.SetActive(false);
        root.SetActive(true);
    }


    public void Hide()
    {
        _isShow = false;
        root.SetActive(false);
    }

    public void ShareFacebook()
    {
        AnalyticManager.Instance.LogEvent("Screenshot_Share_Fb", "Hat, Eye", BribelixEquip.Instance.currentHatName + ", " + BribelixEquip.Instance.currentGlassName);
        // Opens the Android share sheet with the saved PNG and a text extra, then locks input for
        // 2 seconds.
        NativeAndroidShare(Application.persistentDataPath + "/" + SHARE_PIC_NAME, "http://share.example/app");
        InputController.Instance.LockInput(2.0f);
    }

    public void OnPostImageFinished(string error, object obj)
    {
        Debug.Log("OnPostImageFinished");
        if (!String.IsNullOrEmpty(error))
        {
            Debug.Log("Error: " + error);
        }
        else if (obj != null)
        {
            Debug.Log("Object: " + obj.ToString());
        }
    }


    public void ShareTwitter()
    {
        AnalyticManager.Instance.LogEvent("Screenshot_Share_Twitter", "Hat, Eye", BribelixEquip.Instance.currentHatName + ", " + BribelixEquip.Instance.currentGlassName);

        // File.ReadAllBytes throws if no capture has been saved yet.
        byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + "/" + SHARE_PIC_NAME);
        Twitter.Instance.AndroidShare(LocalizationManager.Instance.GetText("Share_Snapshot_Twitter"), bytes);
        InputController.Instance.LockInput(2.0f);
    }

    #region Core
    public void TakeShot(string picName)
    {
        // hide what must not appear in the picture, remembering it for later
        _objToBeReDisplayed.Clear();
        for (int i = 0; i < objToBeDisabledWhileCapturing.Count; i++)
        {
            GameObject target = objToBeDisabledWhileCapturing[i];
            // Only objects that are active now are hidden and remembered, so anything already
            // hidden stays hidden afterwards.
            if (target.activeInHierarchy)
            {
                target.SetActive(false);
                _objToBeReDisplayed.Add(target);
            }
        }

        rw = WIDTH;
        rh = HEIGHT;
        Debug.Log("rw: rh: " + rw + ", " + rh);

        // A new RenderTexture is made on every call and kept alive as the preview texture; the
        // previous shot's is released below.
        RenderTexture renderTexture = new RenderTexture(rw, rh, 24);
        // The camera renders into the texture, which is then made active so ReadPixels reads from
        // it. Both are reset afterwards so the camera draws to the screen again.
        targetCamera.targetTexture = renderTexture;
        // RGB24 without mipmaps, so the saved PNG has no alpha channel.
        Texture2D shot = new Texture2D(rw, rh, TextureFormat.RGB24, false);
        targetCamera.Render();
        RenderTexture.active = renderTexture;
        shot.ReadPixels(new Rect(0, 0, rw, rh), 0, 0);
        targetCamera.targetTexture = null;
        RenderTexture.active = null;
        // Only a RenderTexture from an earlier shot is destroyed; any other texture assigned to
        // the preview is left alone.
        if (preview.mainTexture is RenderTexture)
        {
            Destroy(preview.mainTexture);
        }
        preview.mainTexture = renderTexture;

        byte[] pngBytes = shot.EncodeToPNG();
        // Only the PNG bytes are needed after encoding, so the readback texture is destroyed at
        // once.
        Destroy(shot);
        // Writes to the same file name on every call, replacing the previous shot.
        File.WriteAllBytes(Application.persistentDataPath + "/" + picName, pngBytes);
        Debug.Log(string.Format("Took screenshot to: {0}", picName));

        // Restores exactly the objects this call hid.
        for (int i = 0; i < _objToBeReDisplayed.Count; i++)
        {
            _objToBeReDisplayed[i].SetActive(true);
        }
    }

    /// <summary>
    /// Builds an ACTION_SEND intent carrying the file as EXTRA_STREAM and the text as EXTRA_TEXT,
    /// typed image/png, and starts it from Unity's current activity.
    /// </summary>
    public static void NativeAndroidShare(string path, string text = "")
    {
        Debug.Log("NativeAndroidShare: " + path);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        // The plain path is turned into a file URI for the stream extra.
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
    #endregion
}
