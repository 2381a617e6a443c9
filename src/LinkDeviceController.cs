/*
 * Drives a two-sided device-linking dialog. On the old device it first makes sure a Firebase
 * anonymous login and a player id exist, then posts the serialized save with that player id and
 * shows the returned code with a live countdown. On the new device it posts the typed code, checks
 * the returned save JSON, and asks for confirmation showing the other save's name and record. On
 * OK it loads that save but keeps this device's uniqueId and playerId, then saves and marks the
 * flow done so cancelling restarts the game. The handlers toggle the panels, the enableClick flag
 * blocks repeat clicks while a step is in flight, and every outcome is shown through ShowConfirm
 * with a follow-up callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalnoVik.Login.RequestResponses;
using Newtonsoft.Json;
using UnityEngine;
using System.Text;

public class LinkDeviceController : MonoBehaviour
{
    /// <summary>
    /// Both endpoints take a JSON POST built by MakeHttpRequest; the old-device reply carries a
    /// code and its lifetime, the new-device reply carries save data.
    /// </summary>
    private static readonly string LinkOldDeviceUrl = "https://service.dorraria.com/Member/api/v1/LinkOld";
    private static readonly string LinkNewDeviceUrl = "https://service.dorraria.com/Member/api/v1/LinkNew";

    [SerializeField] private GameObject choose;
    private Action cancelCallback;

    [Header("Confirm")]
    [SerializeField] private GameObject confirm;
    [SerializeField] private UILabel confirmTitle;
    [SerializeField] private UILabel confirmMessage;
    [SerializeField] private UILabel confirmData;
    /// <summary>
    /// Run by OnConfirmOkClick after the confirm panel hides; when null, OK only closes the panel
    /// and reopens clicks.
    /// </summary>
    private Action confirmCallback;

    [Header("Generate")]
    [SerializeField] private GameObject generate;
    [SerializeField] private UILabel generateTimer;
    [SerializeField] private UILabel generateCode;

    [Header("Input")]
    [SerializeField] private GameObject input;
    [SerializeField] private UIInput inputCode;

    [Header("Other")]
    [SerializeField] private GameObject loading;

    [SerializeField] private GameObject restartMask;

    [SerializeField]
    private FirebaseManager firebase;

    [SerializeField]
    private LoginManager login;

    [SerializeField]
    private AnalyticManager analyticManager;

    /// <summary>
    /// Click gate: each button handler returns early while this is false and clears it on entry,
    /// and it is set back once a panel is ready for input or just before a retry re-enters
    /// OnOldDeviceClick.
    /// </summary>
    private bool enableClick;
    /// <summary>
    /// Set only after linked data has been loaded and saved; it makes OnCancel restart the game
    /// instead of returning to the choose panel.
    /// </summary>
    private bool done;

    private string SuccessTitleLocalKey = "Link_Success_Title";
    private string SuccessMessageLocalKey = "Link_Success_Message";
    private string ConfirmTitleLocalKey = "Link_Confirm_Title";
    private string ConfirmMessageLocalKey = "Link_Confirm_Message";
    private string ConfirmDataLocalKey = "Link_Confirm_Data";
    private string GenerateExpiredLocalKey = "Link_Generate_Time";
    private string ErrorTitleLocalKey = "Link_Error_Title";
    private string ErrorRetryLocalKey = "Link_Error_Retry";
    private string ErrorConnectMessageLocalKey = "Link_Error_Connect_Message";
    private string ErrorTransmitMessageLocalKey = "Link_Error_Transmit_Message";

    /// <summary>
    /// Raw save JSON received on the new device, held from the response until the confirm callback
    /// loads it; Show and a completed load reset it to null.
    /// </summary>
    private string data = string.Empty;

    /// <summary>
    /// Resets the dialog to the choose panel with no pending callbacks, and is also where
    /// cancelling out of a sub-panel returns.
    /// </summary>
    public void Show()
    {
        restartMask.SetActive(false);

        cancelCallback = null;
        confirmCallback = null;
        done = false;
        data = null;

        choose.SetActive(true);
        confirm.SetActive(false);
        generate.SetActive(false);
        input.SetActive(false);

        Unloading();

        gameObject.SetActive(true);

        enableClick = true;
    }

    public void OnCancel()
    {
        // Cancel closes the whole dialog from the choose panel, restarts after a completed link,
        // and otherwise goes back to the start through Show.
        if (choose.activeSelf)
        {
            gameObject.SetActive(false);
        }
        else if (done)
        {
            StartCoroutine(RestartGame());
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// Works as a chain that calls itself: each missing prerequisite is fetched and the method runs
    /// again, so a fresh device goes anonymous auth, then login, then upload over up to three
    /// passes.
    /// </summary>
    public void OnOldDeviceClick()
    {
        if (!enableClick)
        {
            return;
        }
        enableClick = false;

        choose.SetActive(false);
        Loading();

        analyticManager.LogEvent("Option_OldDevice", "Click");

        // Check firebase login
        if (string.IsNullOrEmpty(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId))
        {
            firebase.AuthAnonymously(success =>
            {
                if (success)
                {
                    // The recursive call must pass the enableClick guard at the top, so the flag
                    // is set first.
                    enableClick = true;
                    OnOldDeviceClick();
                }
                else
                {
                    var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                    var message = LocalizationManager.Instance.GetText(ErrorRetryLocalKey);

                    Debug.Log("[LINK LOGIN1] Code: " + firebase.firebaseError.Code + ", Message: " + firebase.firebaseError.Message);
                    ShowConfirm(title, message, string.Empty, OnOldDeviceRetry);
                }
            });
        }
        // Check login
        else if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId == 0)
        {
            login.Login((code, response) =>
            {
                enableClick = true;
                // Copying the player id from the login means the next pass takes the upload branch
                // instead of logging in again.
                GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId = login.MyPlayerId;

                OnOldDeviceClick();
            }, (status, code, error) =>
            {
                var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                var message = LocalizationManager.Instance.GetText(ErrorRetryLocalKey);

                Debug.Log("[LINK LOGIN2] Code: " + code + ", Message: " + error);
                ShowConfirm(title, message, string.Empty, OnOldDeviceRetry);
            });
        }
        // Link
        else
        {
            // Save data
            var data = SaveDataCenter.Instance.SaveToString();
            // An empty save string would upload nothing, so it is shown as an error with a retry.
            if (string.IsNullOrEmpty(data))
            {
                var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                var message = LocalizationManager.Instance.GetText(ErrorRetryLocalKey);

                Debug.Log("[LINK LOGIN3] Data: " + data);
                ShowConfirm(title, message, string.Empty, OnOldDeviceRetry);
            }
            else
            {
                var request = new LinkOldDeviceRequest
                {
                    PlayerId = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId,
                    Data = data
                };
                var www = MakeHttpRequest(LinkOldDeviceUrl, request);
                // HandleConnect waits for the request and then hands it to OnLinkOldDevice, which
                // shows the code or an error.
                StartCoroutine(HandleConnect(www, OnLinkOldDevice));
            }
        }
    }

    public void OnNewDeviceClick()
    {
        if (!enableClick)
        {
            return;
        }

        // Only opens the input panel with a cleared field; no request is made until
        // OnInputOkClick.
        inputCode.text = string.Empty;

        enableClick = false;

        choose.SetActive(false);
        input.SetActive(true);

        enableClick = true;

        // ANALYTIC: 옵션 - 새로운 기기로 이전(인증코드 입력 창)
        analyticManager.LogEvent("Option_NewDevice", "Click");
    }

    // The retry dialog's callback: OnConfirmOkClick has cleared enableClick, so it is set back first.
    private void OnOldDeviceRetry()
    {
        enableClick = true;
        OnOldDeviceClick();
    }

    public void OnConfirmOkClick()
    {
        if (!enableClick)
        {
            return;
        }
        // Clicks are closed before the callback runs, so any callback that opens another panel
        // must reopen them itself, as ShowConfirm, OnOldDeviceRetry and Show do.
        enableClick = false;

        confirm.SetActive(false);

        if (confirmCallback != null)
        {
            confirmCallback();
        }
        else
        {
            // With no callback nothing else would reopen clicks, so it is done here.
            enableClick = true;
        }
    }

    public void OnInputOkClick()
    {
        if (!enableClick)
        {
            return;
        }
        enableClick = false;

        input.SetActive(false);
        Loading();

        // Link
        var request = new LinkNewDeviceRequest
        {
            PlayerId = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId,
            Code = inputCode.text
        };
        var www = MakeHttpRequest(LinkNewDeviceUrl, request);
        StartCoroutine(HandleConnect(www, OnLinkNewDevice));
    }

    private void Loading()
    {
        loading.SetActive(true);
    }

    private void Unloading()
    {
        loading.SetActive(false);
    }

    /// <summary>
    /// Every result and error is shown here: it fills the three labels, stores the callback for OK,
    /// hides the loading overlay and reopens clicks.
    /// </summary>
    private void ShowConfirm(string title, string message, string data, Action callback)
    {
        confirmTitle.text = title;
        confirmMessage.text = message;
        confirmData.text = data;
        confirmCallback = callback;

        confirm.SetActive(true);

        Unloading();

        enableClick = true;
    }

    /// <summary>
    /// Three failure routes lead to the same retry dialog wired to OnOldDeviceRetry, which restarts
    /// the whole old-device chain: a transport error, a nonzero ErrorCode, or an exception while
    /// parsing or reading the reply.
    /// </summary>
    private void OnLinkOldDevice(WWW www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
            var message = LocalizationManager.Instance.GetText(ErrorRetryLocalKey);

            Debug.Log("[LINK OLD1] Error: " + www.error);
            ShowConfirm(title, message, string.Empty, OnOldDeviceRetry);

            // ANALYTIC: 옵션 - 이전할 단말(API 실패)
            analyticManager.LogEvent("Option_OldDevice", "Error", www.error);
        }
        else
        {
            try
            {
                var response = JsonConvert.DeserializeObject<BaseResponse<LinkOldDeviceResponse>>(www.text);
                if (response.ErrorCode != 0)
                {
                    var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                    var message = LocalizationManager.Instance.GetText(ErrorRetryLocalKey);

                    Debug.Log("[LINK OLD2] Code: " + response.ErrorCode + ", Message: " + response.ErrorMessage);
                    ShowConfirm(title, message, string.Empty, OnOldDeviceRetry);

                    // ANALYTIC: 옵션 - 이전할 단말(API 실패)
                    analyticManager.LogEvent("Option_OldDevice", "Error", response.ErrorMessage);
                }
                else
                {
                    Unloading();

                    generateCode.text = response.Data.Code;
                    var expiredFormat = LocalizationManager.Instance.GetText(GenerateExpiredLocalKey);
                    // Expired is a number of seconds; the label shows it as is first, e.g. 300,
                    // and Countdown then updates it.
                    generateTimer.text = string.Format(expiredFormat, response.Data.Expired);

                    // Stopping by name first keeps an earlier countdown from writing to the same
                    // label; the string form of StopCoroutine only reaches coroutines started with
                    // the string form, as here.
                    StopCoroutine("Countdown");
                    StartCoroutine("Countdown", response.Data.Expired);

                    generate.SetActive(true);

                    enableClick = true;

                    // ANALYTIC: 옵션 - 이전할 단말(인증코드 생성 완료)
                    analyticManager.LogEvent("Option_OldDevice", "Success");
                }
            }
            catch (Exception e)
            {
                var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                var message = LocalizationManager.Instance.GetText(ErrorRetryLocalKey);

                Debug.Log("[LINK OLD#] Exception: " + e.Message);
                ShowConfirm(title, message, string.Empty, OnOldDeviceRetry);

                // ANALYTIC: 옵션 - 이전할 단말(API 실패)
                analyticManager.LogEvent("Option_OldDevice", "Error", e.Message);
            }
        }
    }

    /// <summary>
    /// Counts down in real time, not scaled game time, subtracting the measured gap since the
    /// previous step, so the result does not depend on how often the loop runs.
    /// </summary>
    private IEnumerator Countdown(int expired)
    {
        var expiredTime = TimeSpan.FromSeconds(expired);
        var lastTime = Time.realtimeSinceStartup;
        var expiredFormat = LocalizationManager.Instance.GetText(GenerateExpiredLocalKey);

        while (expiredTime.TotalSeconds > 0)
        {
            var now = Time.realtimeSinceStartup;
            var duration = now - lastTime;
            lastTime = now;

            expiredTime -= TimeSpan.FromSeconds(duration);
            // Remaining seconds are truncated for display, e.g. 299.7 shows as 299.
            generateTimer.text = string.Format(expiredFormat, (int)expiredTime.TotalSeconds);

            yield return new WaitForFixedUpdate();
        }

        // Once the remaining time reaches or passes zero, the label shows a bare zero instead of
        // the formatted text.
        generateTimer.text = "0";
    }

    /// <summary>
    /// Failure routes show an error whose OK runs OnCancel, so with done still false the dialog
    /// goes back to the choose panel instead of retrying.
    /// </summary>
    private void OnLinkNewDevice(WWW www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
            var message = LocalizationManager.Instance.GetText(ErrorTransmitMessageLocalKey);

            Debug.Log("[LINK NEW1] Error: " + www.error);
            ShowConfirm(title, message, string.Empty, OnCancel);

            // ANALYTIC: 옵션 - 새로운 기기로 이전(API 실패)
            analyticManager.LogEvent("Option_NewDevice", "Error", www.error);
        }
        else
        {
            try
            {
                var response = JsonConvert.DeserializeObject<BaseResponse<LinkNewDeviceResponse>>(www.text);
                if (response.ErrorCode != 0)
                {
                    var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                    var message = LocalizationManager.Instance.GetText(ErrorTransmitMessageLocalKey);

                    Debug.Log("[LINK NEW2] Code: " + response.ErrorCode + ", Message: " + response.ErrorMessage);
                    ShowConfirm(title, message, string.Empty, OnCancel);

                    // ANALYTIC: 옵션 - 새로운 기기로 이전(API 실패)
                    analyticManager.LogEvent("Option_NewDevice", "Error", response.ErrorMessage);
                }
                else
                {
                    // The save string is parsed into a Hashtable only to check that it has
                    // entries, while the raw string is kept in the data field for loading.
                    var jsonData = JsonConvert.DeserializeObject<Hashtable>(response.Data.Data);
                    data = response.Data.Data;
                    // A JSON null or an empty object gives nothing to restore, so it is reported
                    // as a transmit error.
                    if (jsonData == null || jsonData.Count == 0)
                    {
                        var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                        var message = LocalizationManager.Instance.GetText(ErrorTransmitMessageLocalKey);

                        Debug.Log("[LINK NEW3] Code: " + response.ErrorCode + ", Message: " + response.ErrorMessage);
                        ShowConfirm(title, message, string.Empty, OnCancel);

                        // ANALYTIC: 옵션 - 새로운 기기로 이전(API 실패)
                        analyticManager.LogEvent("Option_NewDevice", "Error", response.ErrorMessage);
                    }
                    else
                    {
                        // Assumes a BribelixDynamicData entry is present. If it's missing, the
                        // resulting exception goes to the catch block below.
                        var linkData = JsonConvert.DeserializeObject<BribelixDynamicData>(jsonData["BribelixDynamicData"].ToString());
                        var name = linkData.Name;
                        var title = LocalizationManager.Instance.GetText(ConfirmTitleLocalKey);
                        var message = LocalizationManager.Instance.GetText(ConfirmMessageLocalKey);
                        var dataFormat = LocalizationManager.Instance.GetText(ConfirmDataLocalKey);
                        // The text shows the other save's Name, its totalLengthRecord plus one,
                        // and this device's defaultBodyLengthMeasure; e.g. a record of 41 is shown
                        // as 42.
                        var extend = string.Format(dataFormat, name, linkData.totalLengthRecord + 1, GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure);

                        ShowConfirm(title, message, extend, () =>
                        {
                            // Saving stays locked while the loaded data replaces the current
                            // state.
                            SaveDataCenter.Instance._isSaveLocked = true;
                            var tempUniqueId = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId;
                            var tempPlayerId = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId;
                            SaveDataCenter.Instance.LoadFromString(data);

                            Debug.LogWarning("My Name: " + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name + ", His Name: " + name);
                            // This device's ids are written back over the loaded ones, so the
                            // account identity stays local and only the game data is taken over.
                            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId = tempUniqueId;
                            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId = tempPlayerId;

                            Debug.LogError("Link Success");
                            // Saving happens before the lock is released, so the merged state is
                            // what gets stored.
                            SaveDataCenter.Instance.Save();
                            SaveDataCenter.Instance.UnlockSave();

                            data = null;

                            // The success dialog's OnCancel callback sees this flag and restarts
                            // the game.
                            done = true;

                            title = LocalizationManager.Instance.GetText(SuccessTitleLocalKey);
                            message = LocalizationManager.Instance.GetText(SuccessMessageLocalKey);

                            ShowConfirm(title, message, string.Empty, OnCancel);

                            // ANALYTIC: 옵션 - 새로운 기기로 이전(데이터 복원)
                            analyticManager.LogEvent("Option_NewDevice", "Linked");
                        });

                        // ANALYTIC: 옵션 - 새로운 기기로 이전(인증번호 정상 입력)
                        analyticManager.LogEvent("Option_NewDevice", "Success");
                    }
                }
            }
            catch (Exception e)
            {
                var title = LocalizationManager.Instance.GetText(ErrorTitleLocalKey);
                var message = LocalizationManager.Instance.GetText(ErrorRetryLocalKey);

                Debug.Log("[LINK NEW#] Exception: " + e.Message);
                ShowConfirm(title, message, string.Empty, OnCancel);

                // ANALYTIC: 옵션 - 새로운 기기로 이전(API 실패)
                analyticManager.LogEvent("Option_NewDevice", "Error", e.Message);
            }
        }
    }

    /// <summary>
    /// Hides the banner ad, covers the screen with the restart mask, waits one second of scaled
    /// time, then reloads scene index 0.
    /// </summary>
    private IEnumerator RestartGame()
    {
        ADController.Instance.HideBanner();
        restartMask.SetActive(true);

        yield return new WaitForSeconds(1);

        Application.LoadLevel(0);
    }

    /// <summary>
    /// Yielding the WWW lets Unity resume once the download finishes; a request that is already
    /// done is handed to the callback within the StartCoroutine call.
    /// </summary>
    private static IEnumerator HandleConnect(WWW www, Action<WWW> responseCallback)
    {
        if (!www.isDone)
        {
            yield return www;
        }

        if (responseCallback != null)
        {
            responseCallback(www);
        }
    }

    /// <summary>
    /// The request is serialized to UTF-8 JSON and sent with a JSON content type; giving WWW a body
    /// makes it send a POST.
    /// </summary>
    private static WWW MakeHttpRequest<T>(string url, T request)
    {
        var data = ToDataBytes(request);
        var headers = new Dictionary<string, string>
        {
            {"Content-Type", "application/json"}
        };

        return new WWW(url, data, headers);
    }

    private static byte[] ToDataBytes<T>(T data)
    {
        if (data == null) return null;

        var json = JsonConvert.SerializeObject(data);
        return Encoding.UTF8.GetBytes(json);
    }
}
