using System;

namespace Janus.Debug
{
	/// <summary>
	/// A named log: each line prints as "name: message" when its level is on. One level holds for
	/// every log, info and up by default.
	/// </summary>
	public class Debug
	{
		// In the order of Level, from the most to the least that prints
		private static readonly string[] LEVELS = new string[] { "v", "d", "i", "off" };

		private enum Level { Verbose, Debug, Info, Off }

		private static Level _level = Level.Info;

		private readonly string _name;

		public Debug(string name)
		{
			_name = name;
		}

		public void v(string message) { print(Level.Verbose, message); }
		public void d(string message) { print(Level.Debug, message); }
		public void i(string message) { print(Level.Info, message); }

		private void print(Level level, string message)
		{
			if (level >= _level)
			{
				Console.WriteLine("{0}: {1}", _name, message);
			}
		}

		//*******************************
		// "debug <level>" from the console sets the level; a missing or unknown one changes nothing
		//
		public static void ConsoleCommand(string[] tokens)
		{
			int index = tokens.Length > 1 ? Array.IndexOf(LEVELS, tokens[1].ToLower()) : -1;
			if (index < 0)
			{
				Console.WriteLine("debug: levels are {0}", string.Join(", ", LEVELS));
				return;
			}

			_level = (Level)index;
			Console.WriteLine("debug: level {0}", LEVELS[index]);
		}
	}
}
