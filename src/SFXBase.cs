/*
 * Base class for effects: Cast and Finish do nothing unless overridden, and two helpers switch
 * every direct child on or off.
 */
using UnityEngine;
using System.Collections;

public class SFXBase : MonoBehaviour
{
    public virtual void Cast(Hashtable paramTable)
    {
        
    }

    public virtual void Finish()
    {
        
    }

    public void InactiveAllChildren()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void ActiveAllChildren()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
