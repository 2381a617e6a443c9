namespace GalnoVik.Menu.Opening
{
	public enum NamingState
	{
		None,
		Naming,
		Named
	}
}
