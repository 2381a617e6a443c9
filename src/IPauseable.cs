/// <summary>
/// A component that PauseManager stops when the application pauses and resumes with the paused time.
/// </summary>
public interface IPauseable
{
	void Pause();
	void Resume(float pauseDuration);
}
