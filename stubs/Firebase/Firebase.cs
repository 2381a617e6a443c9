// Stand-in for the Firebase REST plugin's client (Firebase, IFirebase, AuthData, FirebaseError), written
// for this project's callers. Anonymous sign-in gives a uid kept in the device's data folder
// (Application.persistentDataPath, GAME_DATA_DIR), so the same folder signs in as the same user.
// The answer comes after the call returns, on the main thread (MainThread.Post), as the plugin's does.
using System;
using System.IO;
using UnityEngine;

public interface IFirebase
{
	void AuthAnonymously(Action<AuthData> onSuccess, Action<FirebaseError> onError);
}

public class AuthData
{
	public AuthData(string uid)
	{
		Uid = uid;
	}

	public string Uid { get; private set; }
}

public class FirebaseError
{
	public FirebaseError(string code, string message)
	{
		Code = code;
		Message = message;
	}

	public string Code { get; private set; }
	public string Message { get; private set; }
}

public class Firebase : IFirebase
{
	const string UidFile = "firebase-uid.txt";

	readonly string url;

	Firebase(string url)
	{
		this.url = url;
	}

	public static IFirebase CreateNew(string url)
	{
		return new Firebase(url);
	}

	public void AuthAnonymously(Action<AuthData> onSuccess, Action<FirebaseError> onError)
	{
		MainThread.Post(() => SignIn(onSuccess, onError));
	}

	void SignIn(Action<AuthData> onSuccess, Action<FirebaseError> onError)
	{
		string uid;
		try
		{
			var path = Path.Combine(Application.persistentDataPath, UidFile);
			uid = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
			if (uid.Length == 0)
			{
				uid = Guid.NewGuid().ToString("N");
				File.WriteAllText(path, uid);
			}
		}
		catch (IOException e)
		{
			if (onError != null) onError(new FirebaseError("NETWORK_ERROR", url + ": " + e.Message));
			return;
		}
		if (onSuccess != null) onSuccess(new AuthData(uid));
	}
}
