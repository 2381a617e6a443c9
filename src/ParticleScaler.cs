/*
 * At Start, collects the ParticleSystems under this object, inactive ones included. It scales
 * their start size and speed by this transform's average world scale and, when isReposition is
 * set, their local positions per axis. It then gives each renderer the same sortingOrder.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleScaler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		ScanParticle();
		ScaleParticle();
	}

	public void	ScanParticle() {
		particleSystemList = new List<ParticleSystem>( gameObject.GetComponentsInChildren<ParticleSystem>( true ) );
	}

	public void ScaleParticle() {
		if( particleSystemList == null ) {
			return;
		}

		foreach( var ps in particleSystemList ) { 
			// The factor is the mean of the three lossyScale axes: a scale of (1, 2, 3) gives 2,
			// which doubles both size and speed.
			ps.startSize	*= (transform.lossyScale.x + transform.lossyScale.y + transform.lossyScale.z) / 3;
			ps.startSpeed	*= (transform.lossyScale.x + transform.lossyScale.y + transform.lossyScale.z) / 3;

			if( isReposition ) {
				ps.transform.localPosition	= new Vector3( ps.transform.localPosition.x * transform.lossyScale.x,
															ps.transform.localPosition.y * transform.lossyScale.y,
															ps.transform.localPosition.z * transform.lossyScale.z );
			}

			ps.renderer.sortingOrder = sortingOrder;
		}
	}

	public int				sortingOrder;
	public List<ParticleSystem>	particleSystemList = new List<ParticleSystem>();
	public bool				isReposition = true;
}
