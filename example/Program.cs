// The start: plays the scenes as the engine would, with typed commands as the user's input.
using System;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// The two SDK samples are apps of their own; every other run starts with the Manager scene.
			string first = "Manager";
			if (args.Length > 0)
			{
				if (args[0] != "PS3EyeSample" && args[0] != "PS3EyeLightTrackerSample")
				{
					Console.Error.WriteLine("usage: Example [PS3EyeSample | PS3EyeLightTrackerSample] < commands\n" + Runner.Help);
					return 2;
				}
				first = args[0];
			}
			string persistent = Environment.GetEnvironmentVariable("SANDBOX_PERSISTENT_DIR");
			if (!string.IsNullOrEmpty(persistent)) Host.PersistentDataPath = persistent;
			System.IO.Directory.CreateDirectory(Host.PersistentDataPath);
			Scenes.RegisterAll();
			var runner = new Runner(Console.Out);
			runner.Start(first);
			runner.Run(Console.In);
			return 0;
		}
	}
}
