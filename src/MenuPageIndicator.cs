/*
 * Shows which menu page is current by dimming every page sprite except one. Awake finds the "Root"
 * child. Start collects the sprites of Root's children named "1", "2" and so on, in order, then
 * highlights page 1. isVisible shows or hides Root.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuPageIndicator : MonoBehaviour {
	private static float HIGH_LIGHT_ALPHA = 1f;
	/// <summary>
	/// Alpha for every page that is not current.
	/// </summary>
	private static float LOW_LIGHT_ALPHA = 0.3f;

	public bool _isVisible = false;

	private GameObject _root;

	private List<SpriteRenderer> _pageIndicator = new List<SpriteRenderer>();

	public bool isVisible {
		get {
			return _isVisible;
		}
		set {
			// The flag is still stored when Root is not yet found, but then no object is toggled.
			if (_root != null) {
				_root.SetActive(value);
			}
			_isVisible = value;
		}
	}

	void Awake() {
		_root = transform.FindChild("Root").gameObject;
	}

	// Use this for initialization
	void Start() {
		// Scan objs
		this.ScanIndicator();

		// Set to zero(first)
		this.SetPage(1);
	}

	private void ScanIndicator() {
		// Child names must run from 1 without gaps; the scan stops at the first missing number.
		int i = 1;
		while (true) {
			Transform padding = _root.transform.FindChild("" + i);
				
			if (padding == null) {
				break;
			}
			else {
				_pageIndicator.Add(padding.gameObject.GetComponent<SpriteRenderer>());
			}
			
			i++;
		}
	}

	/// <summary>
	/// Page is one-based, so page 1 lights index 0. A page outside the range dims all sprites.
	/// Colour channels are kept and only alpha changes.
	/// </summary>
	public void SetPage(int page) {
		for (int i = 0; i < _pageIndicator.Count; i++) {
			if (i == page-1) {
				_pageIndicator[i].color = new Color(_pageIndicator[i].color.r,
				                                    _pageIndicator[i].color.g,
				                                    _pageIndicator[i].color.b,
				                                    HIGH_LIGHT_ALPHA);
			}
			else {
				_pageIndicator[i].color = new Color(_pageIndicator[i].color.r,
				                                    _pageIndicator[i].color.g,
				                                    _pageIndicator[i].color.b,
				                                    LOW_LIGHT_ALPHA);
			}
		}
	}
}
