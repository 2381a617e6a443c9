/*
 * Destroys children in reverse index order. Each child is detached first because Destroy is
 * deferred, and detaching drops childCount at once, which keeps the remaining indices valid.
 */
using UnityEngine;

public static class BribelixUtil{
    public static void DeleteAllChildren(Transform target){
        for(int i = target.childCount -1; i >= 0; i --){
            GameObject child = target.GetChild(i).gameObject;
            target.GetChild(i).transform.parent = null;
            GameObject.Destroy(child);
        }
    }
    public static void DeleteAllChildrenWithPrefix(Transform target, string prefix){
        for(int i = target.childCount -1; i >= 0; i --){
            if(target.GetChild(i).name.StartsWith(prefix)){
                GameObject child = target.GetChild(i).gameObject;
                target.GetChild(i).transform.parent = null;
                GameObject.Destroy(child);
            }
        }
    }
}
