/*
 * Converts SpriteRenderers under this object into UI2DSprite widgets from inspector toggles, in
 * edit mode too. Setting isGoScan stores the active child renderers, and setting isGoTransform
 * converts that stored array, so the scan must come first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteRenderer2UI2DSprite : MonoBehaviour {
	public bool					isGoScan;
	public bool					isGoTransform;
	public SpriteRenderer[]		rendererArray;

	// Use this for initialization
	void Start () {
	
	}

	[ExecuteInEditMode]
	// Update is called once per frame
	void Update () {
		if( isGoScan ) {
			isGoScan = false;
			ScanSpriteRenderer();
		}

		if( isGoTransform ) {
			isGoTransform = false;
			Transform2UI2DSprite();
		}
	}

	[ExecuteInEditMode]
	public void ScanSpriteRenderer() {
		rendererArray = gameObject.GetComponentsInChildren<SpriteRenderer>();
	}

	[ExecuteInEditMode]
	public void Transform2UI2DSprite() {
		if( rendererArray == null || rendererArray.Length == 0 ) {
			return;
		}

		for( int i = 0 ; i < rendererArray.Length ; ++i ) {
			UI2DSprite	u2d = null;
			Vector3		localScale = rendererArray[i].transform.localScale;

			// An existing UI2DSprite is reused, so running the conversion twice adds no second
			// widget.
			if( rendererArray[i].gameObject.GetComponent<UI2DSprite>() == null ) {
				u2d = rendererArray[i].gameObject.AddComponent<UI2DSprite>();
			} else {
				u2d = rendererArray[i].gameObject.GetComponent<UI2DSprite>();
			}

			u2d.sprite2D = rendererArray[i].sprite;
			
			// Renderers without a sprite still get a widget but keep their SpriteRenderer and get
			// no size or color.
			if( rendererArray[i].sprite == null ) {
				continue;
			}

			// Widget size is world bounds times local scale, truncated: bounds of 2.5 at a scale
			// of 100 give 250.
			u2d.width = (int)(rendererArray[i].sprite.bounds.size.x * localScale.x);
			u2d.height = (int)(rendererArray[i].sprite.bounds.size.y * localScale.y);
			u2d.color = rendererArray[i].color;

			DestroyImmediate( rendererArray[i] );
		}
	}
}
