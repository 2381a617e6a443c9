/*
 * Drives the opening screen through OpeningStatus states, advanced mostly by background clicks.
 * With save data present, it shows the best length, and a click runs anonymous Firebase auth;
 * every auth or login result ends in a guest login. Without save data, clicks play the intro
 * animation, skip or finish it, show the naming panel, and once naming is done hide the opening
 * and start a new game. SaveDataCenter's preload completion clears isLoadLocked.
 */
using UnityEngine;
using Facebook;
using FB = Facebook.MiniJSON;
using Holoville.HOTween;
using GalnoVik.Login;
using GalnoVik.Login.RequestResponses;

namespace GalnoVik.Menu.Opening
{
	public class OpeningController : MonoBehaviour
	{
		/// <summary>
		/// The x position that OnClose slides the panel to.
		/// </summary>
		private static readonly float OUT_X = 800f;
		private static readonly string LENGTH_LABEL_PREFIX = "Opening_BestPrefix";
		private static readonly string NEW_GAME_STRING_ON_LENGTH_LABEL = "Opening_NewStringOnLengthLabel";
		
		public UICamera uiCamera;

		[SerializeField]
		TitleController title;
		[SerializeField]
		LoginController login;
		[SerializeField]
		LoginManager loginManager;
		[SerializeField]
		NamingController naming;
		[SerializeField]
		FirebaseManager firebase;
		[SerializeField]
		OpeningCutsceneController cutscene;
		[SerializeField]
		GameData gameData;

		private OpeningStatus status;

		public UILabel lengthLabel;
		public FadeoutMask whiteMask;
		/// <summary>
		/// True when no save was found; it tells TitleController to replay the title animation
		/// after the intro.
		/// </summary>
		private bool _newGameOnly = false;

		public bool isLoadLocked = true;

		////////////////////////////////////////////////////////////
		void Start()
		{
			// Removing the handler before adding it keeps it subscribed only once.
			SaveDataCenter.Instance.onPreloadComplete -= OnPreloadComplete;
			SaveDataCenter.Instance.onPreloadComplete += OnPreloadComplete;

			// Background clicks stay off here and are turned on by OpenTitlePage when a save
			// exists, or by StartGame.
			gameObject.collider.enabled = false;

			if (whiteMask != null)
				whiteMask.Hide();

			OpenTitlePage();
		}

		public void StartGame()
		{
			Debug.Log("StartGame");

			InputController.Instance.UnlockInput();
			title.StartGame();
			title.EnableSkip();
			
			gameObject.collider.enabled = true;
		}

		public void OpenTitlePage()
		{
			title.Show();

			// A true result from Preload takes the existing-save path.
			if (gameData.Preload())
			{
				status = OpeningStatus.OldGame;

				gameObject.collider.enabled = true;
				
				// The label shows the record plus one with the length unit; for example, a record
				// of 9 shows "10".
				lengthLabel.text = LocalizationManager.Instance.GetText(LENGTH_LABEL_PREFIX) 
					+ " " + (gameData.data.totalLengthRecord + 1).ToString() 
						+ GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure;
				
				title.PlayOpeningAnimator();
			}
			else
			{
				status = OpeningStatus.NewGame;
				_newGameOnly = true;
				lengthLabel.text = LocalizationManager.Instance.GetText(NEW_GAME_STRING_ON_LENGTH_LABEL);
				Debug.Log("New game!");
			}
		}

		public void OnNamed()
		{
			status = OpeningStatus.Named;
		}

		public void Hide()
		{
			OnClose();

			AudioManager.Instance.Initialize();
			
			title.Hide();
			
			this.collider.enabled = false;

			GroundController.Instance.ResetFacebookFriend();
		}

    	public void OnPreloadComplete()
		{
			isLoadLocked = false;
		}

		/// <summary>
		/// 按下背板
		/// </summary>
		public void OnBackgroundClick()
		{
			Debug.Log("OnBackgroundClick: Status=" + status);

			switch (status)
			{
				case OpeningStatus.None:
					break;

				case OpeningStatus.OldGame:
					// Status moves to EnteringGame at once, without waiting for the auth callback.
					firebase.AuthAnonymously(OnFirebaseLogin);
					status = OpeningStatus.EnteringGame;
					break;
						
				case OpeningStatus.NewGame:
					StartGame();
					// While in StartingGame, clicks are ignored; a press skips the intro through
					// OnPress.
					status = OpeningStatus.StartingGame;
					break;

				case OpeningStatus.StartingGame:
					break;

				case OpeningStatus.StartedGame:
					naming.Show();
					status = OpeningStatus.Naming;
					break;

				case OpeningStatus.Naming:
					break;

				case OpeningStatus.Named:
					this.Hide();
					// Marks the save as loaded, then starts the game data with true for a fresh
					// start.
					SaveDataCenter.Instance.isLoaded = true;
					GameDataCenter.Instance.BribelixData.StartGame(true);
					status = OpeningStatus.EnteringGame;
					break;

				case OpeningStatus.EnteringGame:
					// A nonzero player id from the login manager is copied into the save data;
					// EnterGame has no case, so later clicks do nothing.
					status = OpeningStatus.EnterGame;
					if (loginManager.MyPlayerId != 0)
					{
						GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId = loginManager.MyPlayerId;
					}
					break;
			}
		}

		public void OnPress(bool isPress)
		{
			Debug.Log("OnPress");

			// During the intro, any press or release skips to the end, because isPress is not
			// checked.
			if (status == OpeningStatus.StartingGame)
			{
				this.BackFromAnimation();
			}
		}

		public void BackFromAnimation()
		{
			title.BackFromAnimation(_newGameOnly);

			whiteMask.FadeOut();

			this.status = OpeningStatus.StartedGame;
		}

		void OnClose()
		{
			// Reactivates the main UI camera and slides this panel off to OUT_X over 0.2 seconds.
			this.uiCamera.gameObject.SetActive(true);

			HOTween.To(
				this.transform,
				0.2f,
				new TweenParms().Prop("localPosition", new Vector3(OUT_X, transform.localPosition.y, transform.localPosition.z))
			);
		}

		public void OnFirebaseLogin(bool success)
		{
			// Success or failure, every path ends in a guest login; a successful auth first goes
			// through the login manager.
			if (success)
			{
				loginManager.Login(
					OnLogin, 
					OnLoginFailed
				);
			}
			else
    		{
				login.GuestLogin();
			}
		}

		private void OnLogin(int status, LoginResponse response)
		{
			login.GuestLogin();
		}
		
		private void OnLoginFailed(int status, int errorCode, string message)
		{
			login.GuestLogin();
		}

		private void ShowNaming()
		{
			naming.Show();
			status = OpeningStatus.Naming;
		}
	}
}
