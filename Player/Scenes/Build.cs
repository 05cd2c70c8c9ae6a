// The start's scene-building helpers: objects with components and their inspector fields set, as a scene file would hold them.
using System;
using UnityEngine;

namespace Player
{
	public static class Build
	{
		public static GameObject Go(string name, GameObject parent = null, params Type[] components)
		{
			var go = new GameObject(name, components);
			if (parent != null) go.transform.parent = parent.transform;
			return go;
		}

		public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
		{
			var c = go.AddComponent<T>();
			if (c is UIGamepadCompass compass && compass.hotkeys == null) compass.hotkeys = new string[0];
			set?.Invoke(c);
			return c;
		}

		public static T Obj<T>(string name, GameObject parent = null, Action<T> set = null) where T : Component
		{
			return Add(Go(name, parent), set);
		}

		public static GameObject Prefab(string name) { return (GameObject)Resources.Load(name); }

		// A blank placeholder for missing art.
		public static Material Blank() { return new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(2, 2) }; }

		public static GameObject Camera(string name = "Main Camera", string tag = "MainCamera", GameObject parent = null)
		{
			var go = Go(name, parent, typeof(Camera));
			go.tag = tag;
			return go;
		}

		// The menu driver: the gamepad manager and the widget kit's manager it blocks while a tap is pending.
		public static UIGamepadManager Ui(GameObject root = null)
		{
			var go = Go("UI", root, typeof(UIManager));
			return Add<UIGamepadManager>(go);
		}

		// A GUIText label run by GUITextCoach.
		public static GUITextCoach Text(string name, GameObject parent, string text = "")
		{
			var go = Go(name, parent);
			Add<GUIText>(go, t => t.text = text);
			return Add<GUITextCoach>(go);
		}

		// A button with its label, compass and the method a click calls; hotkeys ("BACK", "A", ...) also click it.
		public static UIButton Button(GameObject parent, string label, MonoBehaviour script, string method, params string[] hotkeys)
		{
			var go = Go(label, parent);
			var b = Add<UIButton>(go, x => { x.scriptWithMethodToInvoke = script; x.methodToInvoke = method; });
			b.spriteText = Obj<SpriteText>("Text", go, t => t.text = label);
			Add<UIGamepadCompass>(go, c => c.hotkeys = hotkeys);
			return b;
		}

		public static UIGamepadCompass Compass(Component c) { return c.GetComponent<UIGamepadCompass>(); }

		// Links the buttons top to bottom (wrapping); with hover the first one gets the focus at the scene's start.
		public static UIButton[] Column(bool hover, params UIButton[] buttons)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				var c = Compass(buttons[i]);
				c.nextUp = Compass(buttons[(i + buttons.Length - 1) % buttons.Length]);
				c.nextDown = Compass(buttons[(i + 1) % buttons.Length]);
			}
			if (hover && buttons.Length > 0) Compass(buttons[0]).startHovered = true;
			return buttons;
		}
	}
}
