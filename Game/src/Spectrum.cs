using UnityEngine;

public class Spectrum : MonoBehaviour {
 
		public AudioClip  hddsong;
 
		private float totalIntensity = 0;
		// -------------use this for spectrum analysis:
		private float[] _spectrumData512;
		private float[] _spectrumData16;
 
	    // Use this for initialization
	    private void Start() {
			_spectrumData512 = new float[512];
			_spectrumData16 = new float[16];
		}
 
		// spectrumData16:
		// returns "intensity" of sound in 16 values from 0 to 15
 
		// spectrumData512:
		// returns "intensity" of sound in 512 values from 0 to 511
 
 
		public float spectrumData16(int index){
			// Clamp keeps any index in 0..15, so -3 reads band 0 and 99 reads band 15; calling
			// before Start allocates the array throws, since it is still null.
			index = Mathf.Clamp (index, 0, _spectrumData16.Length - 1);
			return _spectrumData16[index];
		}
 
		public float spectrumData512(int index){
			// Same clamping over 0..511, so 600 reads band 511.
			index = Mathf.Clamp (index, 0, _spectrumData512.Length - 1);
			return _spectrumData512[index];
		}


		// Update is called once per frame
		private void Update () {
	    }
	}
