/*
 * Downloads an image from a URL and shows it on a SpriteRenderer. RequestImage records the URL and
 * raises a flag, and the next FixedUpdate starts fetchImageAtUrl. That coroutine passes the
 * texture, or null on error, to OnImageLoaded. OnImageLoaded builds the sprite, sizes it and its
 * BoxCollider, then calls onImageLoadFinish. Each request resets isImageLoaded, and further
 * results are ignored once it is set again.
 */
using UnityEngine;
using System.Collections;

public class UrlImageLoader : MonoBehaviour {
	public float CHECK_INTERVAL = 0.5f;
	public float PIC_WIDTH = 720;
	public float PIC_HEIGHT = 480;

	public SpriteRenderer	picRenderer;
	public string			picUrl  = string.Empty;
	public GameObject		updateObj;
	public Animation		updateAnimation;
	public bool				isLoadingImage;
	public bool				isImageLoaded;
	public delegate void OnImageLoadFinish( Texture2D tex );
	public OnImageLoadFinish	onImageLoadFinish;

	void FixedUpdate() {
		if( isLoadingImage ) {
			isLoadingImage = false;
			StartCoroutine( fetchImageAtUrl () );
		}
	}

	public void ShowUpdatingAnimation() {
		updateObj.SetActive( true );
		updateAnimation.Play();
	}

	public void HideUpdatingAnimation() {
		updateAnimation.Stop();
		updateObj.SetActive( false );
	}

	public void RequestImage( string url ) {
		Debug.Log( "RequestImage: " + url );
		picUrl = url;
		isImageLoaded = false;
		isLoadingImage = true;
	}

	public IEnumerator fetchImageAtUrl() 
	{
		// Start a download of the given URL
		string url = picUrl;
		WWW www = new WWW( url );
		
		// wait until the download has completed
		yield return www;
		
		// A newer request replaced this one while it downloaded: its result is dropped.
		if( url != picUrl ) yield break;

		// check for errors
		if( !string.IsNullOrEmpty( www.error ) ) {
			Debug.Log( "Error attempting to load profile image: " + www.error );
			OnImageLoaded( null );
		} else {
			OnImageLoaded( www.texture );
		}
	}
	
	public void OnImageLoaded( Texture2D tex ) {
		if( isImageLoaded ) {
			return;
		}
		
		if( tex == null ) {
			Debug.Log( "OnImageLoaded failed" );
			return;
		}
		
		Debug.Log( "OnImageLoaded: " + tex.width + "x" + tex.height );

		isImageLoaded = true;
		// A pixels-per-unit value of 1 makes the sprite one local unit per texel before scaling.
		picRenderer.sprite = Sprite.Create( tex, new Rect( 0, 0, tex.width, tex.height ), 
		                            new Vector2( 0.5f, 0.5f ), 1 );
		// Scaling by target over texture size fits any image: 1440 by 960 gets a scale of 0.5 by
		// 0.5, which spans 720 by 480.
		picRenderer.transform.localScale = new Vector3( PIC_WIDTH / tex.width, PIC_HEIGHT / tex.height, 1 );
		
		BoxCollider	collider = (BoxCollider)picRenderer.collider;
		// Dividing by the new scale makes the collider span PIC_WIDTH by PIC_HEIGHT after the
		// renderer's scale: 720 / 0.5 = 1440 local.
		collider.size = new Vector3( PIC_WIDTH / picRenderer.transform.localScale.x,
		                            PIC_HEIGHT / picRenderer.transform.localScale.y,
		                            collider.size.z / picRenderer.transform.localScale.z );
		if( onImageLoadFinish != null ) {
			onImageLoadFinish( tex );
		}
	}
}
