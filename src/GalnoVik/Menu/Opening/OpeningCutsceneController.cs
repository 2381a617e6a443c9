/*
 * Declares cutscene settings and state: a 0.3-second turn duration, the owning opening controller,
 * an index starting at 0 and a sprite root.
 */
using UnityEngine;
using Holoville.HOTween;

namespace GalnoVik.Menu.Opening
{
	public class OpeningCutsceneController : MonoBehaviour
	{
		private static readonly float TURN_DURATION = 0.3f;

		[SerializeField]
		OpeningController opening;

		private int _currentIndex = 0;

		private Transform _spriteRoot;
	}
}
