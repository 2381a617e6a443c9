// Stand-in for the UnityDataConnector component (the spreadsheet web service settings), written for this project's callers.
using UnityEngine;

/// <summary>Holds where the data tools fetch the spreadsheet from; the scene (or the host) fills the fields.</summary>
public class UnityDataConnector : MonoBehaviour
{
	public string webServiceUrl;
	public string spreadsheetId;
	public string password;
}
