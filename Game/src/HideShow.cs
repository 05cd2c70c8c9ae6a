/*
 * Hides or shows the object by turning its renderer off or on, and hides it at Start when
 * hideAtStart is set.
 */
using UnityEngine;

public class HideShow : MonoBehaviour {
	public bool hideAtStart = true;
	// Use this for initialization
	void Start () {
		if (hideAtStart)
			Hide();
	}
	
	public void Hide() {
		renderer.enabled = false;
	}
	
	public void Show() {
		renderer.enabled = true;
	}
	public void ShowIcon() {
		Show();
	}
}
