/*
 * A lazily created singleton reports whether the game is a trial, and Init sets that flag to
 * false. While the flag is true, CheckForTimeout stops the music and loads the "Upsell" scene once
 * real time since startup passes trialTime seconds.
 */
using UnityEngine;


public class TrialManager {

	public float trialTime = 1200; //20m
		
	private bool _isTrial;
	
	private static TrialManager instance;
	
	public TrialManager()
	{
		// A second construction logs an error and keeps the first instance.
		if (instance != null)
		{
			Debug.LogError("TrialManager.cs DOH: tried to create a second singleton");
			return;
		}
		
		Init();
		
		instance = this;
	}
	
    public bool isTrial
    {
        get{
            return _isTrial;
        }
    }
	
	void Init()
	{
        _isTrial = false;
	}
	
	public void CheckForTimeout()
	{
		if (isTrial && Time.realtimeSinceStartup > trialTime)
		{
			Music.Instance.Pause(true);
			Music.Instance.Stop();
			Application.LoadLevel("Upsell");
		}
	}
	
	void OnTrialLicenseChanged()
	{
		bool previousIsTrialState = isTrial;
		
		if (!previousIsTrialState)
		{
			_isTrial = false;
		}
			
		if (previousIsTrialState && !isTrial)
		{
			Messenger.Broadcast("UpgradedToFullVersion");
		}
	}
	
	public static TrialManager Instance
	{
		get {
			if (instance == null)
			{
				new TrialManager();
			}
			
			return instance;
		}
    }
}
