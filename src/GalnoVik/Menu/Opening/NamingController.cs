/*
 * Runs the player naming panel. Show slides the panel in with the localized default name, and
 * Submit stores the label text as the player name and slides the panel back out. When that reverse
 * tween ends, OnTweenFinished hides the panel and calls OpeningController.OnNamed.
 */
using UnityEngine;

namespace GalnoVik.Menu.Opening
{
	public class NamingController : MonoBehaviour
	{
		TweenPosition tweener;

		[SerializeField]
		OpeningController opening;

		[SerializeField]
		UIInput namingField;

		/// <summary>
		/// Moves from None to Naming on Show, then to Named when the reverse tween finishes.
		/// </summary>
		public NamingState State { get; private set; }

		void Awake()
		{
			State = NamingState.None;

			tweener = gameObject.GetComponent<TweenPosition>();
		}

		public void Show()
		{
			State = NamingState.Naming;

			gameObject.SetActive(true);
			gameObject.transform.localPosition = tweener.from;
			tweener.PlayForward();
			
			string defaultName = LocalizationManager.Instance.GetText("Naming_DefaultName");
			
			namingField.defaultText = defaultName;
			namingField.value = defaultName;
			namingField.label.text = defaultName;
			namingField.UpdateLabel();

			Debug.Log(string.Format("[OPENING.NAMING] Default Name: {0}", defaultName));
		}

		public void Submit()
		{
			// The name is read from the label text, not from the input's value.
			string playerName = namingField.label.text;
			// "TRUE" is logged when the submitted name equals the default text.
			string isDefault = string.Compare(namingField.defaultText, playerName) != 0 ? "FALSE" : "TRUE";
			AnalyticManager.Instance.LogEvent("Playfield_Name", "Default", isDefault);
			

			Debug.Log("[OPENING.NAMING] Set name: " + playerName);

			opening.lengthLabel.text = playerName;

			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name = playerName;

			tweener.PlayReverse();
		}

		public void OnTweenFinished()
		{
			// The end of the forward tween is ignored; only the reverse tween started by Submit
			// completes naming.
			if (tweener.direction != AnimationOrTween.Direction.Reverse)
			{
				return;
			}
			
			gameObject.SetActive(false);

			State = NamingState.Named;

			opening.OnNamed();
		}
	}
}
