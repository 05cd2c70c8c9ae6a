/*
 * Keeps one lazily created AchievementManager reachable through Instance and maps an ACHNAME to
 * its X360 achievement ID.
 */
using UnityEngine;

public class AchievementManager
{
	struct Achievement
	{
		public ACHNAME achName;
		public uint x360AchievementID;
		public string steamIDString;
		public string displayName;
	}

	public enum ACHNAME { Altitude, LongTrail, DethroneGlobal, DethroneFriend };
	
	static AchievementManager instance;



	public AchievementManager()
	{
		// A second construction logs an error and leaves the first instance in place, so the new
		// object is never the one Instance returns.
		if (instance != null)
		{
			Debug.LogError("AchievementManager.cs DOH: tried to create a second singleton");
			return;
		}
		instance = this;
	}

	public void ShowAchievementGuide()
	{
		
	}

	public uint GetX360AchievementIDFromACHNAME(ACHNAME achName)
	{
		switch (achName)
		{
		case ACHNAME.Altitude:
			return 1;
		}
		// Only Altitude has an ID (1); every other name logs an error and yields 0, so 0 means no
		// ID was found.
		Logger.LogError("GetX360AchievementID didn't find an ID");
		return 0;
	}

	public void Unlock(ACHNAME achName)
	{
		
	}

	public static AchievementManager Instance
	{
		get
		{
			if (instance == null)
			{
				// The constructor stores itself in instance, so the result of new is not needed
				// here.
				new AchievementManager();
			}
			return instance;
		}
	}
}
