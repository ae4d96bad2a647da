// The engine's part as a program: starts the stats server stand-in, loads the main menu and plays the game
// frame by frame, taking input as lines on standard input (one frame is stepped after each line):
//   button NAME down|up     key KEYCODE down|up     axis NAME VALUE     mouse X Y down|up
//   gui CAPTION (clicks a GUI.Button)     send OBJECT METHOD (a UI click)     type TEXT (the text field)
//   wait SECONDS     screen (prints the level, the text meshes and the last frame's GUI)     quit
// `--debug` sets the GameSettings object's m_displayDebug: random missions and the Tutorial show the debug overlay.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using StatsServerStandIn;
using UnityEngine;

static class Program
{
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>What the screen shows: the level, each active text mesh's text (colour codes dropped) by its object's name, the last frame's GUI.</summary>
	static void PrintScreen()
	{
		Console.WriteLine("level " + Application.loadedLevelName);
		foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh)))
			if (text.text != "")
				Console.WriteLine("text " + text.name + ": " + Regex.Replace(text.text, "\\^c[0-9A-Fa-f]{4}", ""));
		foreach (string drawn in Host.GUIDrawn)
			Console.WriteLine("gui " + drawn);
	}

	static void Main(string[] args)
	{
		Levels.DisplayDebug = Array.IndexOf(args, "--debug") >= 0;
		string saves = Path.Combine(Path.GetTempPath(), "game-host-saves");
		Directory.CreateDirectory(saves);
		string server = new StatsServer().Start(0);
		Levels.Install(saves, server);
		Host.LoadLevel("Wrapper");
		Host.Step();
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				continue;
			string last = w[w.Length - 1], rest = string.Join(" ", w, 1, w.Length - 1);
			string middle = string.Join(" ", w, 1, Math.Max(0, w.Length - 2));
			try
			{
				switch (w[0])
				{
				case "button": Host.SetButton(middle, last == "down"); break;
				case "key": Host.SetKey(Enum.Parse<KeyCode>(middle, true), last == "down"); break;
				case "axis": Host.SetAxis(middle, Number(last)); break;
				case "mouse":
					Host.SetMousePosition(new Vector3(Number(w[1]), Number(w[2]), 0));
					Host.SetMouseButton(0, last == "down");
					break;
				case "gui": Host.ClickGUI(rest); break;
				case "send":
					GameObject target = GameObject.Find(middle);
					if (target == null)
						Console.WriteLine("no object \"" + middle + "\"");
					else
						target.SendMessage(last);
					break;
				case "type": GameObject.Find("TextInput").GetComponent<tk2dUITextInput>().Text = rest; break;
				case "wait": Host.Run(Number(rest)); break;
				case "screen": PrintScreen(); break;
				default: Console.WriteLine("unknown command: " + line); break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("command failed: " + e.Message);
			}
			Host.Step();
		}
	}
}
