/*
 * Lets an inspector toggle, in edit mode or play, list each active SpriteRenderer and UIPanel
 * whose sortingOrder is not zero. Setting isGoChecking makes the next Update reset the flag, clear
 * both public lists and refill them, so each check replaces the previous results.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FindingDrawingOrderUsage : MonoBehaviour {
	public bool	isGoChecking;	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if( isGoChecking ) {
			isGoChecking = false;
			nonZeroOrderRendererList.Clear();
			nonZeroOrderPanelList.Clear();

			// FindObjectsOfType skips inactive objects, so hidden renderers never appear in the
			// results.
			SpriteRenderer[] spriteList = FindObjectsOfType( typeof( SpriteRenderer ) ) as SpriteRenderer[];
			for( int i = 0 ; i < spriteList.Length ; ++i ) {
				if( spriteList[i].sortingOrder != 0 ) {
					nonZeroOrderRendererList.Add( spriteList[i] );
				}
			}

			UIPanel[]	panelList = FindObjectsOfType( typeof( UIPanel ) ) as UIPanel[];
			for( int i = 0 ; i < panelList.Length ; ++i ) {
				if( panelList[i].sortingOrder != 0 ) {
					nonZeroOrderPanelList.Add( panelList[i] );
				}
			}
			
		}
	}

	public List<SpriteRenderer>	nonZeroOrderRendererList = new List<SpriteRenderer>();
	public List<UIPanel>		nonZeroOrderPanelList = new List<UIPanel>();
}
