using System;
using UnityEngine;

namespace LudoStart
{
	// The Unity player's part: builds the scene, runs its first frame, then reads console commands.
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool demo = args.Length > 0 && args[0] == "demo";
			Console.WriteLine("Ludo started (" + (demo ? "demo board" : "scene 0") + "). Commands: call, set, tap, wait, show, quit");
			if (demo)
				DemoScene.Build();
			else
				SceneBuilder.BuildScene0();
			PlayerLoop.Frame(); // Awake/Start

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				GameConsole.Execute(line);
				if (line.Trim() == "quit")
					break;
			}
			return 0;
		}
	}
}
