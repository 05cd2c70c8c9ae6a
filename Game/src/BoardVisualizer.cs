/*
 * Shows the live spectrum as twelve bars. Start spaces them 0.25 apart along z, and the enable
 * hooks toggle their renderers. Update sums twelve bands of 42 bins from the 512-value FFT,
 * leaving out values above 20 or below zero, and sets each bar's x scale to 15 times its band sum.
 * The objects array needs at least twelve entries.
 */
using UnityEngine;

public class BoardVisualizer : MonoBehaviour
{
	public GameObject[] objects;

	// Use this for initialization
	void Start ()
	{
		Vector3 scale = new Vector3(2f,0.1f,0.5f);
		Vector3 pos = new Vector3(0,0,0);

		for (int i=0; i<12; ++i) {
			pos.z = ((float)i)/4.0f;
			objects[i].transform.localPosition = pos;
			objects[i].transform.localScale = scale;
		}
	}

	void OnEnable()
	{
		for (int i=0; i<12; ++i) {
			objects[i].renderer.enabled = true;
		}
	}
	void OnDisable()
	{
		for (int i=0; i<12; ++i) {
			objects[i].renderer.enabled = false;
		}
	}
		
	// Update is called once per frame
	void Update ()
	{
		float[] spectrum = Music.Instance.GetLiveUnalignedFFT512();

		int index = 0;
		float samples;
		Vector3 newScale = new Vector3(0,0.01f,0.1f);
		for (int i=0; i<12; ++i) {
			samples = 0f;
			// Bar 0 reads bins 0 to 41 and bar 11 reads bins 462 to 503, so the last 8 of 512 bins
			// go unused.
			for (int j=index; j<index+42; ++j) {
				if (spectrum[j] > 20f || spectrum[j] < 0f) {
					samples = samples;
				}
				else {
					samples += spectrum[j];
				}
			}
			index += 42;

			// A band sum of 0.2 gives a bar 3 units wide.
			newScale.x = 15f * samples;
			objects[i].transform.localScale = newScale;
		}

	}
}
