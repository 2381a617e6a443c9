/*
 * Singleton that shows and hides head hints, each one a child object named after its EHintType
 * value. Start maps every child it finds into a dictionary and hides it. EnableHint toggles one
 * hint, and can also set its label and replay the dialogue tweens. isHintEnabled reports whether a
 * hint is visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeadHint : MonoBehaviour
{
		public enum EHintType
		{
				CAP = 0,
				DIALOGUE =1,
				NEED_NEW_FOOD =2,
				GROW_LIMIT =3,
				/// <summary>
				/// MAX only bounds the loop in BuildHintDict and has no child of its own.
				/// </summary>
				MAX =4
		}
		
		//--public, non-static
		public GameObject UndergroundCapHint;
		
		private static HeadHint _instance;
		private Dictionary<EHintType, GameObject> _hintDict = new Dictionary<EHintType,GameObject>();
		
		public static HeadHint Instance {
				get {
						return _instance;
				}
		}
				
		void Awake ()
		{
				// Only the first instance becomes the singleton; later ones are never returned by
				// Instance.
				if (_instance == null) {
						_instance = this;
				}
		}

		// Use this for initialization
		void Start ()
		{
				BuildHintDict ();
		}
		
		private void BuildHintDict ()
		{
				_hintDict.Clear ();
				for (int i=0; i<((int)EHintType.MAX); i++) {
						// A missing child is logged and skipped, so a later EnableHint for that
						// type logs Unknown hint instead of throwing.
						if (null == transform.FindChild(((EHintType)i).ToString())) {
								Debug.LogError("Hint game object not found: " + ((EHintType)i).ToString());
								continue;
						}
						_hintDict [((EHintType)i)] = transform.FindChild (((EHintType)i).ToString ()).gameObject;	
						_hintDict [((EHintType)i)].SetActive (false);
				}
		}
		
		public void EnableHint (EHintType type, bool isEnable)
		{
				if (!_hintDict.ContainsKey (type)) {
						Debug.LogError ("Unknown hint");
						return;
				}
				
				_hintDict [type].SetActive (isEnable);
				// The cap hint is also mirrored onto the optional underground object.
				if (type == EHintType.CAP && null != UndergroundCapHint) {
						UndergroundCapHint.SetActive(isEnable);
				}
				
		}
		
		public void EnableHint (EHintType type, bool isEnable, string textContent)
		{
				if (!_hintDict.ContainsKey (type)) {
						Debug.LogError ("Unknown hint");
						return;
				}
		    	_hintDict [type].SetActive (isEnable);
		        // Requires a child named Text that carries a UILabel.
		        _hintDict [type].transform.FindChild ("Text").gameObject.GetComponent<UILabel> ().text = textContent;
			if(type == EHintType.DIALOGUE){
				// Resetting before playing restarts the pop-in even when the dialogue is already
				// showing.
				_hintDict [type].GetComponent<TweenPosition>().ResetToBeginning();
				_hintDict [type].GetComponent<TweenScale>().ResetToBeginning();
				_hintDict [type].GetComponent<TweenPosition>().PlayForward();
				_hintDict [type].GetComponent<TweenScale>().PlayForward();
			}
		}		
		public bool isHintEnabled (EHintType type)
		{
				if (!_hintDict.ContainsKey (type)) {
						return false;
				}
				// Uses activeInHierarchy, so a hint under an inactive parent reads as disabled.
				return _hintDict [type].activeInHierarchy;
		}
}
