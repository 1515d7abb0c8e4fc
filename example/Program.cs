/*
 * Loads the level once. For each non-blank input line it sets the held input, steps whole frames
 * while the game has not quit, and prints one status line, stopping at end of input or on quit.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Plays the level at 60 frames a second: each input line `SECONDS [KEY...] [mouse=X]` holds those keys and that
// mouse axis for that long, then prints a status line.
public static class Program
{
	public static void Main ()
	{
		Host.Load(Level.Build);
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			float mouse = 0;
			string m = words.FirstOrDefault(w => w.StartsWith("mouse="));
			if (m != null)
				mouse = float.Parse(m.Substring(6), CultureInfo.InvariantCulture);
			Host.Hold(mouse, words.Skip(1).Where(w => w != m).Select(Enum.Parse<KeyCode>).ToArray());
			// Seconds times 60, rounded: 0.5 gives 30 frames, and 0 gives none, yet a status line
			// still prints.
			for (int frames = (int)MathF.Round(float.Parse(words[0], CultureInfo.InvariantCulture) * 60); frames > 0 && !Host.quit; frames--)
				Host.Step(1 / 60f);
			Console.WriteLine(Status());
		}
	}

	static string Status ()
	{
		GlitchManager g = GlitchManager.instance;
		return string.Format(CultureInfo.InvariantCulture,
			"{0:0.0}s at {1} health {2:0.00} insanity {3:0.00} glitch {4:0.00} chased {5} lights {6} doors {7} creatures {8}",
			Time.time, PlayerController.instance.transform.position, g.health, g.insanity, g.glitchLevel, g.isChased ? "yes" : "no",
			string.Join(",", g.lights.Select(l => l.state)),
			string.Join(",", Level.doors.Select(d => d.GetComponent<Door>()?.open == true ? "open" : "shut")),
			UnityEngine.Object.FindObjectsOfType<NPCBase>().Length);
	}
}
