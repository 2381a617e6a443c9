/*
 * Fades the parent's sprite out by lowering its alpha each physics step, then deactivates itself.
 * FadeOut starts at alpha 1; with Speed 0.2 the alpha steps 1, 0.8, 0.6 and onward until it drops
 * below zero.
 */
using UnityEngine;

public class FadeoutMask : MonoBehaviour {
	private float Current;
	private SpriteRenderer renderer;
	public float Speed = 0.2f;

	// Update is called once per frame
	void FixedUpdate () 
	{
		if (Current >= 0) 
		{
			renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, Current);
			Current -= Speed; 
		}
		else
		{
			Hide();
		}
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void FadeOut()
	{
		// The renderer is looked up once, on this object or a parent; if none is found, nothing
		// happens.
		if (renderer == null)
		{
			renderer = this.gameObject.GetComponentInParent<SpriteRenderer>();
		}

		if (renderer != null)
		{
			Current = 1;
			this.gameObject.SetActive(true);
		}
	}
}
