/*
 * Turns off every listed post-processing component once at startup when the quality level is below
 * 2.
 */
using UnityEngine;

public class PostProcessingDetailController : MonoBehaviour {

	public MonoBehaviour[] postProcessors;

	void Start () {
		if (QualitySettings.GetQualityLevel() < 2) {
			foreach (MonoBehaviour postProcessor in postProcessors) {
				postProcessor.enabled = false;
			}
		}
	}
}
