/*
 * Builds a column of 512 prefab bars under this object when a HighwayBuilt message arrives, then
 * each frame sets every bar's x scale from an FFT bin read from MediaPlayer.
 */
using UnityEngine;

public class FFTTester : MonoBehaviour {
	public Transform prefab;
	private Transform[] prefabs;
	/// <summary>
	/// Stays false until the bars exist, so Update never reads empty prefab slots.
	/// </summary>
	private bool bRunning = false;
	private int prefabCount = 512;
	
	private Transform transform;
	
	// Use this for initialization
	void Awake() {
		transform = gameObject.transform;
	}
	
	void Start () {
		prefabs = new Transform[prefabCount];
	}
	
	void OnEnable() {
		// Removal in OnDisable passes a new delegate for the same method and target, which
		// compares equal to this one.
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt", new Callback<TrackServer.Node[]>(OnHighwayBuilt));
	}
	
	void OnDisable() {
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt", new Callback<TrackServer.Node[]>(OnHighwayBuilt));
		CancelInvoke();
	}
	
	void OnHighwayBuilt(TrackServer.Node[] rings) {
		for(int i = 0 ; i < prefabCount ; ++i) {
			prefabs[i] = (Transform)Instantiate(
				prefab,
				transform.position,
				Quaternion.identity
			);
			prefabs[i].parent = transform;
			// Bars sit 0.02 apart from y = -5, so bar 511 lands at 5.22.
			prefabs[i].localPosition = new Vector3(0, -5.0f + 0.02f * i, 0);
		}
		
		bRunning = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (bRunning) {
			MediaPlayer.Instance.GetFFT512KISS();
			float[] fft = MediaPlayer.Instance.fft;
			// Starts at 1, so bin 0 and bar 0 keep their prefab scale; a bin of 0.1 gives width
			// sqrt(1) = 1.
			for(int i = 1 ; i < prefabCount ; ++i) {
				prefabs[i].localScale = new Vector3(
					Mathf.Sqrt(fft[i] * 10f),
					0.1f,
					0.1f
				);
			}
		}
	}
}
