// Stand-in for iTween, written for this project's callers: iTween.Hash, the argument table that
// iTween's calls take.
using System.Collections;

public class iTween
{
	/// <summary>A table from name, value, name, value, ... pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			UnityEngine.Debug.LogError("iTween.Hash: the arguments must come in name, value pairs");
			return null;
		}
		var table = new Hashtable();
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			table.Add(args[i], args[i + 1]);
		}
		return table;
	}
}
