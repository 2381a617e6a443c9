/*
 * Signs the player in anonymously to the Firebase database whose URL is built from projectName,
 * then keeps either the auth data or the error and copies the uid into the game's dynamic data.
 * Start must run before AuthAnonymously, because until then the firebase handle is null and the
 * callback gets false.
 */
using UnityEngine;

public class FirebaseManager : MonoBehaviour
{	
	public string projectName;
    
    private IFirebase firebase;    
    
    public AuthData authData { get; private set; }
    public FirebaseError firebaseError { get; private set; }

    // Use this for initialization
    private void Start ()
    {
        var url = string.Format("https://{0}.firebaseio.com", projectName);
        firebase = Firebase.CreateNew(url);
    }
    
    public void AuthAnonymously(System.Action<bool> callback)
    {
        // Both results are cleared first, so a caller never reads a value left over from an
        // earlier attempt.
        authData = null;
        firebaseError = null;
        if (firebase == null)
        {
            callback.Invoke(false);
            return;
        }
        
        firebase.AuthAnonymously(authData =>
        {
            Debug.LogWarning("[LOGIN] Success " + authData.Uid);
            this.authData = authData;
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId = authData.Uid;
            callback(true);
        },
        error =>
        {
            Debug.LogWarning("[LOGIN] Error " + error.Message);
            this.firebaseError = error;
            callback(false);
        });
    }
}
