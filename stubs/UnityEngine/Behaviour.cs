// Stand-in for the game engine's Behaviour (UnityEngine API): a component that can be enabled and disabled.

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				// Disabling itself in Awake comes before its OnEnable, so no OnDisable follows, as in the engine.
				if (go != null && go.activeInHierarchy && awoken && !waking) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		internal bool started;
	}
}
