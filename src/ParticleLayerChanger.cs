/*
 * At Start, applies an inspector-set sorting layer to this object's particle renderer, and a
 * sorting order only when particleOrder is zero or more.
 */
using UnityEngine;

public class ParticleLayerChanger : MonoBehaviour {
	public string particleLayer	= string.Empty;
	public int		particleOrder	= -1;

	// Use this for initialization
	void Start () {
		Reset ();
	}
	
	public void Reset() {
		particleSystem.renderer.sortingLayerName = particleLayer;
		
		if( particleOrder >= 0 ) {
			particleSystem.renderer.sortingOrder = particleOrder;
		}
	}
}
