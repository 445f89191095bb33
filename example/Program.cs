using System;
using System.Globalization;
using UnityEngine;

namespace StrataHost
{
	/// <summary>
	/// Unity's player for the game: builds the scene, then runs frames of 1/60 s and hands in the input typed on
	/// standard input, one line at a time. It ends at the end of the input or when the game quits.
	/// </summary>
	public static class Program
	{
		public const string Usage = "Input lines: down X Y | move X Y | up X Y (mouse button 0, screen pixels 1024x768, origin bottom-left), "
			+ "key NAME (a KeyCode: Escape, Alpha1...), button NAME (Click, Left Bumper, Right Bumper), axis X Y, wait SECONDS, pause, resume; "
			+ "in the editor: report (ReportColors), update (UpdateColorSquares)";

		public static int Main(string[] args)
		{
			if (Array.IndexOf(args, "editor") >= 0)
				Scenes.Editor();
			else
				Scenes.Game(new Scenes.Settings { trialVersion = Array.IndexOf(args, "trial") >= 0 });
			Console.WriteLine(Usage);
			string line;
			while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
			{
				if (!Run(line)) Console.WriteLine("Unknown input: " + line + "\n" + Usage);
				View.Report();
			}
			if (!PlayerLoop.quitRequested) Application.Quit();
			return 0;
		}

		/// <summary>Hands one input line to the game and runs at least one frame; false if the line is not input.</summary>
		public static bool Run(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			string rest = string.Join(" ", words, 1, words.Length - 1);
			float a, b;
			switch (words[0])
			{
				case "down":
				case "move":
				case "up":
					if (words.Length != 3 || !Number(words[1], out a) || !Number(words[2], out b)) return false;
					Input.mousePosition = new Vector3(a, b, 0);
					if (words[0] != "move") Input.SetMouseButton(words[0] == "down");
					break;
				case "key":
					KeyCode key;
					if (!Enum.TryParse(rest, out key)) return false;
					Input.PressKey(key);
					break;
				case "button":
					if (rest != "Click" && rest != "Left Bumper" && rest != "Right Bumper") return false;
					Input.PressButton(rest);
					break;
				case "axis":
					if (words.Length != 3 || !Number(words[1], out a) || !Number(words[2], out b)) return false;
					Input.SetAxis("x", a);
					Input.SetAxis("y", b);
					break;
				case "pause":
				case "resume":
					PlayerLoop.SendApplicationPause(words[0] == "pause");
					break;
				case "report":
				case "update":
					LevelEditorManager editor = LevelEditorManager.Instance;
					if (editor == null) return false;
					if (words[0] == "update") editor.UpdateColorSquares();
					else Debug.Log("[report] " + string.Join(" ", editor.ReportColors()));
					break;
				case "wait":
					if (words.Length != 2 || !Number(words[1], out a)) return false;
					PlayerLoop.RunSeconds(a);
					return true;
				default:
					return false;
			}
			PlayerLoop.RunFrame();
			return true;
		}

		static bool Number(string s, out float value)
		{
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
	}
}
