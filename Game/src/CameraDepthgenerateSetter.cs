/*
 * When the GameplayStart message arrives, this turns off the CameraDepthGenerate component on the
 * same object if the quality level is 0 or 1, and it listens for that message only while it is
 * enabled.
 */
using UnityEngine;

public class CameraDepthgenerateSetter : MonoBehaviour {

	private CameraDepthGenerate cdg;
	
	void Start () 
	{
		cdg = gameObject.GetComponent<CameraDepthGenerate>();
	}
	
	private void OnEnable()
	{
	    Messenger.AddListener("GameplayStart", OnGameplayStart);
	}
	
	private void OnDisable()
	{
	    Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}
	
	private void OnGameplayStart()
	{
		if ( cdg != null && QualitySettings.GetQualityLevel() <= 1 )
		{
			cdg.enabled = false;	
		}
	}
}
