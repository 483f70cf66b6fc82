// The start: dotnet run --project Host -- [--lang zh|en] [--save DIR], then commands one a line on standard input.
using System;

static class Program
{
	static void Main(string[] args)
	{
		string lang = "zh", save = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
			if (args[i] == "--lang") lang = args[i + 1];
			else if (args[i] == "--save") save = args[i + 1];
		using (Game game = Game.Start(lang, save, Console.WriteLine))
		{
			string line;
			while (!game.Quit && (line = Console.ReadLine()) != null)
			{
				if (Console.IsInputRedirected) Console.WriteLine("> " + line);
				game.Run(line);
			}
		}
	}
}
