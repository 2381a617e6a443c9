using Holoville.HOTween;
using System;

/// <summary>
/// Path about food movement.
/// </summary>
[Serializable]
public class FoodPath
{
	/// <summary>
	/// Matches an iTweenPath pathName. FoodPathData keys its ease lookup by this name.
	/// </summary>
	public string Name;
	public EaseType easeType;
}
