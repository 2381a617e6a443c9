// The start: builds the scene, runs frames on simulated time and reads one command a line from standard
// input (see README); at the end of input it quits.
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var session = new Session(Console.WriteLine);
			session.Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!session.Execute(line)) return 0;
			}
			session.Execute("quit");
			return 0;
		}
	}
}
