namespace Socializations
{
	public enum FacebookState
	{
		Idle,
		Logining,
		Logined,
		LoginFailed
	}
}
