/*
 * Hooks that hand the end of the opening animation back to OpeningController, when assigned, and
 * play the intro4 sound effect.
 */
using UnityEngine;
using GalnoVik.Menu.Opening;

namespace GalnoVik.Menu.Opening {
	public class OpeningAnimationEndTrigger : MonoBehaviour {
		
		[SerializeField]
		OpeningController _openingController;

		public void TriggerAnimationEnd() {
			if (_openingController != null) {
				_openingController.BackFromAnimation();
			}
		
		}

		public void PlayIntro4SFX() {
			AudioManager.Instance.Play(AudioManager.ESFXType.intro4, false);
		}
	}
}
