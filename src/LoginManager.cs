/*
 * Drives player login and account linking against a remote JSON service from a Unity scene. Each
 * public call builds a LoginRequest or ConnectRequest, serializes it to UTF-8 JSON, posts it with
 * WWW, and starts a coroutine. The coroutine waits for the reply, reads the HTTP status,
 * deserializes a BaseResponse and routes to exactly one success or failure handler. Those handlers
 * log, send analytics events, store MyPlayerId on success and invoke the caller's callback.
 * LoggingIn is shared by every entry point, so only one request is in flight at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Newtonsoft.Json;

using GalnoVik.Login.Ids;
using GalnoVik.Login.Infos;
using GalnoVik.Login.RequestResponses;

public class LoginManager : MonoBehaviour
{
    #region Public Members
        
    /// <summary>
    /// Set when a request is sent and cleared in the handling coroutine's finally block. While it
    /// is true, Login and Connect return without sending anything or calling either callback.
    /// </summary>
    public bool LoggingIn { get; set; }
    /// <summary>
    /// Updated on each successful login or connect, and stays 0 until the first success.
    /// </summary>
    public long MyPlayerId { get; private set; }

    public AnalyticManager analyticManager;

    public LoginManager()
    {
        this.LoggingIn = false;
    }

    /// <summary>
    /// Sets the analytics label only for Facebook and Google. Any other source leaves the label as
    /// it was.
    /// </summary>
    public void Login(string id, LoginSource source, Action<int, LoginResponse> onSuccess, Action<int, int, string> onFailed)
    {
        var request = new LoginRequest()
        {
            Id = new SourceId(id),
            Source = source
        };

        switch (source)
        {
            case LoginSource.Facebook:
                LoginSourceName = "FB";
                break;
            case LoginSource.Google:
                LoginSourceName = "Google";
                break;
        }

        Login(request, onSuccess, onFailed);
    }

    /// <summary>
    /// Logs in with the device's own id. The Enter event is logged before the busy check, so it is
    /// recorded even if the call is refused.
    /// </summary>
    public void Login(Action<int, LoginResponse> onSuccess, Action<int, int, string> onFailed)
    {
        analyticManager.LogEvent("Account_Login", "NoAccount", "Enter");
        var request = MakeDeviceLoginRequest();
        LoginSourceName = "NoAccount";
        Login(request, onSuccess, onFailed);
    }   

    /// <summary>
    /// Sends the external account as From and the device login as To, and the server replies with a
    /// PlayerId. Unlike device login, the busy check comes before the Enter event.
    /// </summary>
    public void Connect(string id, LoginSource source, Action<int, PlayerId> onSuccess, Action<int, int, string> onFailed)
    {
        if (this.LoggingIn == true)
        {
            return;
        }

        string sourceName = string.Empty;
        switch (source)
        {
            case LoginSource.Facebook:
                sourceName = "FB";
                break;
            case LoginSource.Google:
                sourceName = "Google";
                break;
        }
        analyticManager.LogEvent("Account_Link", sourceName, "Enter");

        this.LoggingIn = true;

        var request = new ConnectRequest()
        {
            From = new LoginRequest()
            {
                Id = new SourceId(id),
                Source = source
            },
            To = MakeDeviceLoginRequest()
        };

        var www = MakeHttpRequest(ConnectUrl, request);

        StartCoroutine(HandleConnect(www, onSuccess, onFailed));
    }

    /// <summary>
    /// This is the single sending path for both public Login overloads. The flag is checked and set
    /// here and cleared only by HandleLogin.
    /// </summary>
    private void Login(LoginRequest request, Action<int, LoginResponse> onSuccess, Action<int, int, string> onFailed)
    {
        if (this.LoggingIn == true)
        {
            return;
        }

        this.LoggingIn = true;

        var www = MakeHttpRequest(LoginUrl, request);

        StartCoroutine(HandleLogin(www, onSuccess, onFailed));
    }

    #endregion    

    #region Private Members

    private static readonly string LoginUrl = "https://service.dorraria.com/Member/api/v1/Login";
    private static readonly string ConnectUrl = "https://service.dorraria.com/Member/api/v1/Connect";

    // fb, google
    private string LoginSourceName = "NoAccount";

    /// <summary>
    /// These are local codes passed to onFailed: 1 for a WWW transport error, 2 for a reply missing
    /// required data, and 3 for an exception while handling the reply. Any other code is the
    /// server's own ErrorCode.
    /// </summary>
    private static readonly int WwwError = 1;
    private static readonly int NullError = 2;
    private static readonly int ExceptionError = 3;

    private IEnumerator HandleLogin(WWW www, Action<int, LoginResponse> onSuccess, Action<int, int, string> onFailed)
    {
        // The loop re-checks isDone after each resume, so parsing starts only once the download
        // has finished.
        while (www.isDone == false)
        {
            yield return www;
        }

        var statusCode = getResponseCode(www);
        var succeeded = false;

        try
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                OnLoginFailed(statusCode, WwwError, www.error, onFailed);
            }
            else
            {
                var response = JsonConvert.DeserializeObject<BaseResponse<LoginResponse>>(www.text);
                // A nonzero server ErrorCode is checked before the payload, so an error reply
                // without Data still reports the server's own code and message.
                if (response != null && response.ErrorCode != 0)
                {
                    OnLoginFailed(statusCode, response.ErrorCode, response.ErrorMessage, onFailed);
                }
                else if (response == null || response.Data == null || response.Data.Me == null || response.Data.Me.Id == null || response.Data.Me.Id == PlayerId.Invalid)
                {
                    // A reply with ErrorCode 0 still fails here if it lacks a player or carries
                    // the Invalid id 0.
                    OnLoginFailed(statusCode, NullError, "Response Null", onFailed);
                }
                else
                {
                    // Set before the success handler runs, so an exception from it, including one
                    // from the caller's onSuccess, is rethrown instead of also reporting a
                    // failure.
                    succeeded = true;
                    OnLoginSuccess(statusCode, response.Data, onSuccess);
                }
            }
        }
        catch (Exception e)
        {
            if (succeeded)
            {
                throw;
            }
            // Exceptions raised before success, such as those from malformed JSON, become
            // ExceptionError carrying the exception message.
            OnLoginFailed(statusCode, ExceptionError, e.Message, onFailed);
        }
        finally
        {
            // Runs on every path, including the rethrow, so a new Login or Connect can start.
            this.LoggingIn = false;                    
        }
    }

    private void OnLoginSuccess(int statusCode, LoginResponse response, Action<int, LoginResponse> callback)
    {
        Debug.Log(string.Format("[LOGIN] Login Success! Player Id: {0} (Http Status Code: {1})", response.Me.Id.ToString(), statusCode));
        analyticManager.LogEvent("Account_Login", LoginSourceName, "Success");

        MyPlayerId = response.Me.Id;

        if (callback != null)
        {
            callback(statusCode, response);
        }
    }

    private void OnLoginFailed(int statusCode, int errorCode, string errorMessage, Action<int, int, string> callback)
    {
        Debug.Log(string.Format("[LOGIN] Login Failed! Error Message: {1} (Error Code: #{0}, Http Status Code: {2})", errorCode, errorMessage, statusCode));
        analyticManager.LogEvent("Account_Login", LoginSourceName, "Failed");

        if (callback != null)
        {
            callback(statusCode, errorCode, errorMessage);
        }
    }

    /// <summary>
    /// Follows the same flow as HandleLogin, but the payload is a bare PlayerId and the checks run
    /// in order: missing reply, then nonzero ErrorCode, then missing Data.
    /// </summary>
    private IEnumerator HandleConnect(WWW www, Action<int, PlayerId> onSuccess, Action<int, int, string> onFailed)
    {
        while (www.isDone == false)
        {
            yield return www;
        }

        var statusCode = getResponseCode(www);
        var succeeded = false;

        try
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                OnConnectFailed(statusCode, WwwError, www.error, onFailed);
            }
            else
            {
                var response = JsonConvert.DeserializeObject<BaseResponse<PlayerId>>(www.text);
                if (response == null)
                {
                    OnConnectFailed(statusCode, NullError, "Response Null", onFailed);
                }
                else if (response.ErrorCode != 0)
                {
                    OnConnectFailed(statusCode, response.ErrorCode, response.ErrorMessage, onFailed);
                }
                else if (response.Data == null)
                {
                    OnConnectFailed(statusCode, NullError, "Response Datsa Null", onFailed);
                }
                else
                {
                    succeeded = true;
                    OnConnectSuccess(statusCode, response.Data, onSuccess);
                }
            }
        }
        catch (Exception e)
        {
            if (succeeded)
            {
                throw;
            }
            OnConnectFailed(statusCode, ExceptionError, e.Message, onFailed);
        }
        finally
        {
            this.LoggingIn = false;
        }

    }
    private void OnConnectSuccess(int statusCode, PlayerId playerId, Action<int, PlayerId> callback)
    {
        Debug.Log(string.Format("[LOGIN] Connect Success! Player Id: {0} (Http Status Code: {1})", playerId.ToString(), statusCode));
        analyticManager.LogEvent("Account_Link", "Fb", "Success");
        this.MyPlayerId = playerId;

        if (callback != null)
        {
            callback(statusCode, playerId);
        }
    }

    private void OnConnectFailed(int statusCode, int errorCode, string errorMessage, Action<int, int, string> callback)
    {
        Debug.Log(string.Format("[LOGIN] Connect Failed! Error Message: {1} (Error Code: #{0}, Http Status Code: {2})", errorCode, errorMessage, statusCode));
        analyticManager.LogEvent("Account_Link", "Fb", "Failed");

        if (callback != null)
        {
            callback(statusCode, errorCode, errorMessage);
        }
    }

    /// <summary>
    /// Builds the device-based request from the uniqueId in GameDataCenter's bribelixDynamic data
    /// and always tags it LoginSource.Android.
    /// </summary>
    private LoginRequest MakeDeviceLoginRequest()
    {
        return new LoginRequest()
        {
            Id = new SourceId(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId),
            Source = LoginSource.Android
        };
    }

    /// <summary>
    /// Supplying body bytes makes WWW send a POST, and the Content-Type header marks the body as
    /// JSON.
    /// </summary>
    private static WWW MakeHttpRequest<T>(string url, T request)
    {
        var dataBytes = ToDataBytes(request);
        var header = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json" }
        };

        return new WWW(url, dataBytes, header);
    }

    private static byte[] ToDataBytes<T>(T data)
    {
        // A null request gives a null body rather than the JSON text "null".
        if (data == null)
        {
            return null;
        }

        var dataJson = JsonConvert.SerializeObject(data);
        return Encoding.UTF8.GetBytes(dataJson);
    }

    /// <summary>
    /// Returns 0 when no STATUS header is present, so a status code of 0 in a callback means the
    /// status was unknown.
    /// </summary>
    private static int getResponseCode(WWW request)
    {
        if (request.responseHeaders != null && request.responseHeaders.ContainsKey("STATUS"))
        {
            return parseResponseCode(request.responseHeaders["STATUS"]);
        }

        return 0;
    }

    /// <summary>
    /// Expects at least three space-separated parts: "HTTP/1.1 200 OK" gives 200, while "HTTP/1.1
    /// 200" has only two parts and gives 0 with an error logged. A non-numeric second part also
    /// gives 0, because TryParse sets code to 0 when it fails.
    /// </summary>
    private static int parseResponseCode(string statusLine)
    {
        var code = 0;
        var result = statusLine.Split(' ');
        if (result.Length < 3)
        {
            UnityEngine.Debug.LogError("[LOGIN] Invalid response status: " + statusLine);
        }
        else if (!int.TryParse(result[1], out code))
        {
            UnityEngine.Debug.LogError("[LOGIN] Invalid response code: " + result[1]);
        }

        return code;
    }

    #endregion
}
