/*
 * Starts over by deleting the save file and reloading the first scene.
 */
using UnityEngine;
using System.IO;

namespace GalnoVik.Menu.Opening
{
	public class NewGameController : MonoBehaviour
	{
		public void OnClick()
		{
			// The path is a plain concatenation, so SAVE_FILENAME must begin with its own
			// separator.
			string newSavePath = Application.persistentDataPath + SaveDataCenter.SAVE_FILENAME;
			File.Delete(newSavePath);
			
			Application.LoadLevel(0);
		}
	}
}
