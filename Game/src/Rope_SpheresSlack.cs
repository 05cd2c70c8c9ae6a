using UnityEngine;

/// <summary>
/// A tow rope of the given length drawn as a row of spheres between two ends. When the ends are
/// closer than the length, the rope sags in a parabola of the same length.
/// </summary>
public class Rope_SpheresSlack : MonoBehaviour {
	public Transform end1;
	public Transform end2;
	public Transform[] spheres;
	public float length = 10f;

	public void UpdateManual() {
		Vector3 a = end1.position;
		Vector3 b = end2.position;
		float span = Vector3.Distance(a, b);
		// Sag of a shallow parabola whose arc is `length` over `span`: length ~ span + 8 sag^2 / (3 span).
		float sag = span < length ? Mathf.Sqrt(3f * span * (length - span) / 8f) : 0f;
		for (int i = 0; i < spheres.Length; i++) {
			float t = (i + 1f) / (spheres.Length + 1f);
			Vector3 p = Vector3.Lerp(a, b, t);
			p.y -= sag * 4f * t * (1f - t);
			spheres[i].position = p;
		}
	}
}
