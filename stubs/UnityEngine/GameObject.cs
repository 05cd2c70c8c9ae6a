// Stand-in for the game engine's GameObject (UnityEngine API): named, tagged holder of components in the Transform tree.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, keepOnLoad, selfActive = true;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Engine.assetMode > 0;
			if (!isAsset) Engine.objects.Add(this);
			tr = (Transform)Attach(typeof(Transform), false);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws a UnityException when
		/// the tag is not defined in its tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is accepted as a layer here, unlike Unity, which rejects layers outside 0 to 31
		/// with an error.
		/// </summary>
		public int layer { get; set; }

		// true when this object and all its parents are set active (prefab assets included)
		internal bool ActiveChain { get { return selfActive && (tr.parent == null || tr.parent.gameObject.ActiveChain); } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return !isAsset && !destroyed && ActiveChain; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool before = activeInHierarchy;
			selfActive = value;
			if (before != activeInHierarchy) Engine.ActiveChanged(this, !before);
		}
		public void SetActiveRecursively(bool state)
		{
			var all = Tree(true).ToList();
			var was = all.Select(g => g.activeInHierarchy).ToList();
			foreach (var g in all) g.selfActive = state;
			for (int i = 0; i < all.Count; i++) if (was[i] != all[i].activeInHierarchy) Engine.ActiveChanged(all[i], state, false);
		}

		// this object and its descendants, depth first
		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			yield return this;
			foreach (var c in tr.children.ToArray())
				foreach (var g in c.gameObject.Tree(includeInactive)) yield return g;
		}

		internal Component Attach(Type type, bool wake)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (wake && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			return Attach(componentType, true);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			var t = Engine.FindType(className);
			if (t == null) { Debug.LogError("AddComponent: no component class named '" + className + "'"); return null; }
			return AddComponent(t);
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (var g in Tree(false).ToList()) any |= Deliver(g, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		static bool Deliver(GameObject g, string methodName, object value)
		{
			bool any = false;
			if (!g.activeInHierarchy) return false;
			foreach (var c in g.components.OfType<MonoBehaviour>().ToList())
				if (!c.destroyed && Engine.FindMethod(c.GetType(), methodName) != null) { any = true; Engine.CallMessage(c, methodName, value, false); }
			return any;
		}

		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in Engine.objects)
			{
				if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				var t = g.tr;
				int i = parts.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == parts[i]; i--) t = t.parent;
				if (i < 0 && (!name.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
