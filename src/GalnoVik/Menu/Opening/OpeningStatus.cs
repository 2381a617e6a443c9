namespace GalnoVik.Menu.Opening
{
	public enum OpeningStatus
	{
		None,
		OldGame,
		NewGame,
		StartingGame,
		StartedGame,
		Naming,
		Named,
		EnteringGame,
		EnterGame
	}
}
