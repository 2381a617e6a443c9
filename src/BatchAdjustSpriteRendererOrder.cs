/*
 * On Start, collects every SpriteRenderer under target, including inactive ones, and gives each
 * the same sortingOrder. Call ScanRenderer again before SetOrder to include children added later.
 */
using UnityEngine;

public class BatchAdjustSpriteRendererOrder : MonoBehaviour {
    public int sortOrder;
    public GameObject target;

    private SpriteRenderer[] rendererArray; 

	// Use this for initialization
	void Start () {
        ScanRenderer();
        SetOrder();
	}
	
    public void ScanRenderer(){
        rendererArray = target.GetComponentsInChildren<SpriteRenderer>(true);
    }

    public void SetOrder(){
        if(rendererArray == null){
            return;
        }
        for(int i = 0; i < rendererArray.Length; i ++){
            rendererArray[i].sortingOrder = sortOrder; 
        }
    }
}
