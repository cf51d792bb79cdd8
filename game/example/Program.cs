// Starts the game's scripts on the Unity stand-in: dotnet run --project game/example < commands.txt
// One command a line: click PATH, type PATH TEXT, key KEYCODE, call PATH COMPONENT MEMBER [ARGS].
using System;

static class Program
{
	static void Main()
	{
		var scene = new GameScene();
		Console.Write(scene.Screenshot());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == string.Empty) continue;
			Console.WriteLine("> " + line);
			scene.Execute(line);
			Console.Write(scene.Screenshot());
		}
	}
}
