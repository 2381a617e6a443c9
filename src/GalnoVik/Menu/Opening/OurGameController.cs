/*
 * Opens a fixed external web page in the device's browser when clicked.
 */
using UnityEngine;

namespace GalnoVik.Menu.Opening
{
	public class OurGameController : MonoBehaviour
	{
		private static readonly string OURGAMES_URLLINK = "http://redirect.example/OurGamesRedirect.html?game=General";

		public void OnClick()
		{
			Application.OpenURL(OURGAMES_URLLINK);
		}
	}
}
