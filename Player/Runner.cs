// The start's frame driver: feeds key presses to the engine's input as the scripts' axis and button names, runs frames,
// and reports each scene loaded and each control that gets the focus.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public class Runner
	{
		readonly Queue<string> keys = new Queue<string>();
		string held;
		int gap;
		string scene = "";
		AutoSpriteControlBase focus;
		public int interval = 20;
		public readonly List<string> report = new List<string>();

		// Queues comma-separated presses: up, down, left, right, return, escape, space, backspace, backquote, tab, 1 to 4, or wait.
		public void Queue(string list)
		{
			foreach (var k in (list ?? "").Split(',').Select(s => s.Trim().ToLowerInvariant()).Where(s => s.Length > 0)) keys.Enqueue(k);
		}

		public bool Idle { get { return keys.Count == 0 && held == null; } }

		public void Frame()
		{
			if (held != null) { Apply(held, false); held = null; }
			else if (--gap <= 0 && keys.Count > 0)
			{
				held = keys.Dequeue();
				Apply(held, true);
				gap = interval;
			}
			Engine.RunFrame();
			if (Application.loadedLevelName != scene) Say("scene: " + (scene = Application.loadedLevelName));
			var m = UIGamepadManager.instance;
			var now = m != null ? m.activeControl : null;
			if (now != null && now != focus) Say("focus: " + Label(now));
			focus = now;
		}

		void Say(string line) { report.Add(line); Console.WriteLine("[start] " + line); }

		public static string Label(Component c)
		{
			var b = c as UIButton;
			// A mode or skin tile shows its name in its "name" text, not in its upload button's.
			var s = b != null && b.spriteText != null ? b.spriteText : c.transform.Find("name") != null ? null : c.GetComponentInChildren<SpriteText>();
			if (s != null && !string.IsNullOrEmpty(s.Text)) return s.Text;
			var t = c.GetComponentsInChildren<GUIText>().FirstOrDefault(g => !string.IsNullOrEmpty(g.text));
			return t != null ? t.text : c.name;
		}

		static void Apply(string key, bool down)
		{
			float v = down ? 1f : 0f;
			switch (key)
			{
				case "up": Axis(v, "UI Vertical", "Vertical"); Input.SetKey(KeyCode.UpArrow, down); break;
				case "down": Axis(-v, "UI Vertical", "Vertical"); Input.SetKey(KeyCode.DownArrow, down); break;
				case "left": Axis(-v, "UI Horizontal", "Horizontal"); Input.SetKey(KeyCode.LeftArrow, down); break;
				case "right": Axis(v, "UI Horizontal", "Horizontal"); Input.SetKey(KeyCode.RightArrow, down); break;
				case "return": case "enter": Buttons(down, "UI OK", "Fire1", "Submit"); Input.SetKey(KeyCode.Return, down); break;
				// Once the game takes the keyboard for a pad (steering), its BACK hotkeys listen to the pad's BACK button.
				case "escape": case "back": Buttons(down, "BACK", "Cancel"); Input.SetKey(KeyCode.Escape, down); Input.SetKey(KeyCode.JoystickButton6, down); break;
				case "space": Buttons(down, "Button 1", "Jump"); Input.SetKey(KeyCode.Space, down); break;
				case "backspace": Buttons(down, "Fire2"); Input.SetKey(KeyCode.Backspace, down); break;
				case "backquote": Input.SetKey(KeyCode.BackQuote, down); break;
				case "tab": if (down) Tab(); break;
				// The trick keys the game names for the keyboard: '1' flip (A), '2' backflip (X), '3' twist (B), '4' uber-trick (Y).
				case "1": Buttons(down, "Button 1"); break;
				case "2": Buttons(down, "Button 3"); break;
				case "3": Buttons(down, "Button 2"); break;
				case "4": Buttons(down, "Button 4"); break;
			}
		}

		// The pointer's part: the hover moves to the next enabled clickable control of the scene, in order.
		static void Tab()
		{
			var m = UIGamepadManager.instance;
			var all = UnityEngine.Object.FindObjectsOfType<AutoSpriteControlBase>().Where(x => x.enabled && Build.Compass(x) is UIGamepadCompass c && c.PassFocusIfWanted() == c).ToList();
			if (m != null && all.Count > 0) m.HoverFocusTo(all[(all.IndexOf(m.activeControl) + 1) % all.Count].gameObject);
		}

		static void Axis(float v, params string[] names) { foreach (var n in names) Input.SetAxis(n, v); }
		static void Buttons(bool down, params string[] names) { foreach (var n in names) Input.SetButton(n, down); }

		// The key a person pressed at the terminal, by the names Queue takes.
		public static string KeyName(ConsoleKey k)
		{
			switch (k)
			{
				case ConsoleKey.UpArrow: return "up";
				case ConsoleKey.DownArrow: return "down";
				case ConsoleKey.LeftArrow: return "left";
				case ConsoleKey.RightArrow: return "right";
				case ConsoleKey.Enter: return "return";
				case ConsoleKey.Escape: return "escape";
				case ConsoleKey.Spacebar: return "space";
				case ConsoleKey.Backspace: return "backspace";
				case ConsoleKey.Tab: return "tab";
				case ConsoleKey.D1: case ConsoleKey.D2: case ConsoleKey.D3: case ConsoleKey.D4: return ((char)k).ToString();
			}
			return null;
		}
	}
}
