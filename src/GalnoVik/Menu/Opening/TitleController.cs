/*
 * Switches the title screen objects between the title view, the intro animation and a hidden
 * state. StartGame hides the title page, clears the animator's "openning" bool, moves the title
 * far off-screen and shows the intro. BackFromAnimation undoes that, hides the skip button, and
 * for a new game fires the "afterOpenning" trigger.
 */
using UnityEngine;

namespace GalnoVik.Menu.Opening
{
	public class TitleController : MonoBehaviour
	{
		public GameObject skipText;
		public GameObject skipButton;
		public GameObject titleObj;
		public GameObject openingAnimation;
		public GameObject titleCamera;
		public GameObject titlePage;

		private Animator animator;

		void Start()
		{
			// The animator sits on the first child of titleObj and is only set in Start, so the
			// animator calls depend on Start having run.
			animator = titleObj.transform.GetChild(0).gameObject.GetComponent<Animator>();
		}

		public void Show()
		{
			titleCamera.SetActive(true);
			titlePage.SetActive(true);
		}

		public void Hide()
		{
			titleCamera.SetActive(false);
			titlePage.SetActive(false);
			openingAnimation.SetActive(false);
		}

		public void PlayOpeningAnimator()
		{
			animator.SetTrigger("afterOpenning");
		}

		public void EnableSkip()
		{
			skipText.SetActive(true);
			skipButton.SetActive(true);
		}

		public void StartGame()
		{
			titlePage.SetActive(false);
			animator.SetBool("openning", false);
			// The title is moved 10000 units away instead of being deactivated, so its animator
			// object stays active.
			titleObj.transform.localPosition = new Vector3(10000, 0, 0);
			openingAnimation.SetActive(true);
		}

		public void BackFromAnimation(bool newGame)
		{
			titlePage.SetActive(true);
			skipButton.SetActive(false);
			titleObj.transform.localPosition = new Vector3(0, 0, 0);
			
			if (newGame)
			{
				PlayOpeningAnimator();
			}
			
			openingAnimation.SetActive(false);
		}
	}
}
