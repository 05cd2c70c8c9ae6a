/*
 * Gives script-facing commands, taking LuaTable arguments, that place this object and hide, show
 * or blink its renderers. The child renderer list is fetched on first use and cached in rends, so
 * renderers added later are not affected.
 */
using UnityEngine;
using System.Collections.Generic;

using LuaInterface;

public class PrototypeCommands : MonoBehaviour {

	Renderer[] rends = null;
	
	public void SetTransform(LuaTable table) {
		LuaX.ApplyTransform(table, transform);
	}

	public void Hide() {
		if (rends == null) {
			rends = gameObject.GetComponentsInChildren<Renderer>();
		}
		for (int i = 0; i < rends.Length; i++) {
			rends[i].enabled = false;
		}
	}
	
	public void Show() {
		if (rends == null) {
			rends = gameObject.GetComponentsInChildren<Renderer>();
		}
		for (int i = 0; i < rends.Length; i++) {
			rends[i].enabled = true;
		}
	}
	
	public void Blink(LuaTable table) {
		int numBlinks = LuaX.OtoI(table["numBlinks"], 5);
		float duration = LuaX.OtoF(table["duration"], 2.0f);
		StartCoroutine(BlinkCO(numBlinks, duration));
	}

	System.Collections.IEnumerator BlinkCO(int numBlinks, float duration) {
		int numFlickers = numBlinks * 2;
		// Each blink is two toggles, so the default 5 blinks over 2 seconds gives 10 flickers of
		// 0.2 s each, and the renderers end as they started.
		float flickerSpan = duration / numFlickers;
		if (rends == null) {
			rends = gameObject.GetComponentsInChildren<Renderer>();
		}
		for (int i = 0; i < numFlickers; i++) {
			for (int j = 0; j < rends.Length; j++) {
				rends[j].enabled = !rends[j].enabled;
			}
			yield return new WaitForSeconds(flickerSpan);
		}
	}
}
