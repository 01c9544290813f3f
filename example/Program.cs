// The start: plays the host's part (what Unity does for the game). It registers the scenes, boots
// "Loading" as the game does, then reads the player's input as commands, one a line.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	const string Usage = "commands: wait <s> | press <object> [EVENT] | send <object> <method> [text] | "
		+ "axis <name> <v> | tilt <x> | touch <x> <y> | touch off | load <scene> | look";

	public static void Main()
	{
		Scenes.RegisterAll();
		Host.LoadScene("Loading");
		string line;
		while ((line = Console.ReadLine()) != null) {
			try { Run(line.Trim()); }
			catch (Exception e) { Console.WriteLine("[error] " + line + ": " + e.GetType().Name + ": " + e.Message); }
		}
		PlayerPrefs.Save(); // as Unity does when the player quits
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Runs one command line.</summary>
	public static void Run(string line)
	{
		string[] w = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0] + "/" + w.Length) {
			case "wait/2": Host.Run(F(w[1])); return;
			case "press/2": case "press/3":
				GameObject o = GameObject.Find(w[1]);
				if (o == null) { Console.WriteLine("no object " + w[1]); return; }
				UIControl c = o.GetComponent<UIControl>();
				if (c == null) { Console.WriteLine("no control on " + w[1]); return; }
				c.SendPointer(w.Length == 3
					? (POINTER_INFO.INPUT_EVENT)Enum.Parse(typeof(POINTER_INFO.INPUT_EVENT), w[2], true)
					: POINTER_INFO.INPUT_EVENT.TAP);
				return;
			case "send/3": case "send/4":
				GameObject t = GameObject.Find(w[1]);
				if (t == null) Console.WriteLine("no object " + w[1]);
				else t.SendMessage(w[2], w.Length == 4 ? w[3] : string.Empty);
				return;
			case "axis/3": Host.SetAxis(w[1], F(w[2])); return;
			case "tilt/2": Host.Acceleration = new Vector3(F(w[1]), 0, 0); return;
			case "touch/2" when w[1] == "off": Host.Touch(null); return;
			case "touch/3": Host.Touch(new Vector2(F(w[1]), F(w[2]))); return;
			case "load/2": // as the editor opens it, then its first frame (Start runs before any input)
				Host.LoadScene(w[1]);
				Host.Step();
				return;
			case "look/1":
				foreach (SpriteText s in UnityEngine.Object.FindObjectsOfType<SpriteText>())
					Console.WriteLine("[look] " + Scenes.PathOf(s.transform)
						+ (s.renderer != null && !s.renderer.enabled ? " (hidden)" : "") + ": " + s.Text);
				foreach (UIStateToggleBtn b in UnityEngine.Object.FindObjectsOfType<UIStateToggleBtn>())
					if (b.toggleState != "") Console.WriteLine("[look] " + Scenes.PathOf(b.transform) + " [" + b.toggleState + "]");
				return;
		}
		Console.WriteLine(Usage);
	}
}
