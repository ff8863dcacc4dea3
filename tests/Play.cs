using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game through the host as a player would, with its own save file.
static class Play
{
	public static void Start(string prefs = null)
	{
		PlayerPrefs.path = prefs ?? Path.GetTempFileName();
		Player.Out = TextWriter.Null;
		Host.Start();
	}

	// Runs the commands and returns the lines they printed.
	public static List<string> Run(params string[] commands)
	{
		int from = Player.Printed.Count;
		foreach (string c in commands) Host.Command(c);
		return Player.Printed.GetRange(from, Player.Printed.Count - from);
	}
}
