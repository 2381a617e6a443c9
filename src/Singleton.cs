using UnityEngine;

/// <summary>
/// Lazy global instance: it uses an existing scene object, or creates a new GameObject holding T if
/// none exists.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new Object();
    private static bool applicationIsQuitting = false;

    public static T Instance

    {
        get
        {
            // Once the application quits, Instance returns null for every later caller, so
            // nothing is recreated during shutdown.
            if (applicationIsQuitting) {
                Debug.LogWarning("[Singleton] Instance '"
                    + typeof(T) + 
                    "' already destroyed on application quit."
                    + " Won't create again - returning null.");
                return null;
            }
            
            lock(_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    
                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        singleton.name = typeof(T).ToString();
                        _instance = singleton.AddComponent<T>();
                    }
                }
                
                return _instance;
            }
        }
    }

    public void OnApplicationQuit()
    {
        // Set on quit only: an instance destroyed by a scene load is found or made again.
        applicationIsQuitting = true;
    }
}
