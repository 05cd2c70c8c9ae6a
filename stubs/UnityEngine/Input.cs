// Stand-in for the game engine's Input (UnityEngine API): key, button, axis and mouse state set by the host; unset names read 0/false.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
		static readonly HashSet<string> buttons = new HashSet<string>(), prevButtons = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		// host side
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
		public static void SetAxis(string name, float value) { axes[name] = value; }

		// called by the loop at the end of each frame: what is held now is "previous" for the next frame
		internal static void EndFrame()
		{
			prevKeys.Clear(); prevKeys.UnionWith(keys);
			prevButtons.Clear(); prevButtons.UnionWith(buttons);
		}
		internal static void Reset()
		{
			keys.Clear(); prevKeys.Clear(); buttons.Clear(); prevButtons.Clear(); axes.Clear();
		}

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !prevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && prevKeys.Contains(key); }
		public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return buttons.Contains(buttonName) && !prevButtons.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !buttons.Contains(buttonName) && prevButtons.Contains(buttonName); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }
		/// <summary>
		/// Returns the same host-set value as GetAxis in this stub, unlike Unity, where GetAxis
		/// smooths keyboard input and GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		/// <summary>
		/// Always empty in this stub, whereas Unity lists the connected joysticks.
		/// </summary>
		public static string[] GetJoystickNames() { return new string[0]; }
		public static bool anyKeyDown { get { return keys.Any(k => !prevKeys.Contains(k)) || buttons.Any(b => !prevButtons.Contains(b)); } }
		public static int touchCount { get { return 0; } }
	}
}
