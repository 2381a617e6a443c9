/*
 * Plays the common button sound on press-down only, and only when an AudioManager exists.
 */
using UnityEngine;

public class PlaySelectedButtonSFX : MonoBehaviour {
	
	private void OnPress(bool isPressed)
	{
		if (isPressed && AudioManager.Instance != null)
		{
			AudioManager.Instance.Play(AudioManager.ESFXType.ButtonCommon, false);	
		}
	}

}
