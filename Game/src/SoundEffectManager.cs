/*
 * Turns gameplay events received through Messenger into sound: OnEnable subscribes each handler
 * and OnDisable removes the same set, and each handler picks a clip key, volume and pitch for
 * PlaySound. Clips live in a dictionary keyed by lowercase name. Start fills it from the inspector
 * fields, and LoadedSound messages add or replace entries at any time. PlaySound sends plain
 * one-shots to the component's own AudioSource, pitched ones to the hitColor source, and timed
 * loops to the jumpLoop object's source, which StopLoop ends. Other code reaches the single scene
 * instance through instance or Exists.
 */
using UnityEngine;
using System.Collections.Generic;

//Simple class to manage sound effects for SFX
public class SoundEffectManager : MonoBehaviour
{
	private static SoundEffectManager s_Instance = null;
	/// <summary>
	/// Looks the component up in the scene on first use and caches it; if none is found it returns
	/// null, warns only inside the editor, and searches again on the next access.
	/// </summary>
	public static SoundEffectManager instance
	{
		get {
			if ( s_Instance == null ) {
				s_Instance = FindObjectOfType(typeof(SoundEffectManager)) as SoundEffectManager;
				if ( s_Instance == null && Application.isEditor ) {
					Debug.LogWarning("Could not locate a SoundEffectManager object. You should have exactly one SoundEffectManager in the scene.");
				}
			}

			return s_Instance;
		}
	}
	
	/// <summary>
	/// Same lookup as instance but without the warning, so callers can test for the manager before
	/// using it.
	/// </summary>
	public static bool Exists()
	{
		if ( s_Instance == null ) {
			s_Instance = FindObjectOfType(typeof(SoundEffectManager)) as SoundEffectManager;
		}
			
		return ( s_Instance != null );
	}
	
	/// <summary>
	/// Traffic whose colorID equals this value takes the grey branch in OnTrafficCollected instead
	/// of the pitched hit.
	/// </summary>
	private const int GreyColorID = 5;
	
	public Puzzle puzzle;
	
	public GameObject jumpLoop;
	
	public AudioClip matchSmall;
	public AudioClip matchMedium;
	public AudioClip matchLarge;
	public AudioClip matchHuge;
	public AudioClip matchBlack;
	
	public AudioClip jump;
	
	public AudioClip rail;
	
	public AudioClip goodLanding;
	public AudioClip badLanding;
	
	public AudioSource hitColor;
	public AudioClip hitGrey;
	public AudioClip hitGreyPro;
	public AudioClip hitBlack;
	
	public AudioClip overfillWarning;
	public AudioClip overfill;
	
	public AudioClip trickDone;
	
	public AudioClip hugeJump;
	
	public AudioClip levelUp1;
	public AudioClip failedToJump;
	
	public AudioClip[] gruntsFemale;
	public AudioClip[] gruntsCartoon;
	public AudioClip[] gruntsRobot;
	public AudioClip[] gruntsBear;
	
	public AudioClip airLoop;
	
	AudioSource jumpLoopSource;
	
    private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Both are set in Start, and PlaySound uses the first for pitched one-shots and the second for
	/// timed loops, so PlaySound depends on Start having run.
	/// </summary>
	private AudioSource pitchShiftingAudioSource;
	private AudioSource loopingAudioSource;
	
	//prevent this sound event sound from playing too much
	private float lastTimeTrickFailedPlayed = 0f;
	
	// Use this for initialization
	void Start() 
	{
		pitchShiftingAudioSource = hitColor;
		loopingAudioSource = jumpLoop.audio;
		// The dictionary exists from construction, so sounds arriving through LoadedSound before
		// Start are kept in it.
		LoadDefaultSounds();
	}
	
	void OnEnable()
	{
		jumpLoopSource = jumpLoop.audio;
		
		// Every AddListener here has a matching RemoveListener in OnDisable with the same type
		// arguments; a handler added to one list must also be added to the other.
		Messenger<int,int,Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger.AddListener("PlayerLanded", OnPlayerLanded);
		Messenger<int,float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistanceTime);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger.AddListener("PuzzleOverfill", OnPuzzleOverfill);
		Messenger.AddListener("PuzzleOverfillWarning", OnPuzzleOverfillWarning);
		Messenger<float>.AddListener("PuzzleMatchesCollected", OnPuzzleMatchesCollected);
		Messenger<int,int>.AddListener("TrickDone", OnTrickDone);
		Messenger<int>.AddListener("LevelUp", OnLevelUp);
		Messenger.AddListener("PlayerFailedToJump", OnPlayerFailedToJump);
		Messenger.AddListener("PlayerHitGrey", OnPlayerHitGrey);
		Messenger.AddListener("TutorialChallengeComplete", OnTutorialChallengeComplete);
		Messenger.AddListener("UnlockedElite", OnUnlockedElite);
		Messenger.AddListener("TrickSafeFailed", OnTrickSafeFailed);
		Messenger<AudioClip,string>.AddListener("LoadedSound", OnLoadedSound);
	}
	
	void OnDisable()
	{
		Messenger<int,int,Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger.RemoveListener("PlayerLanded", OnPlayerLanded);
		Messenger<int,float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistanceTime);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger.RemoveListener("PuzzleOverfill", OnPuzzleOverfill);
		Messenger.RemoveListener("PuzzleOverfillWarning", OnPuzzleOverfillWarning);
		Messenger<float>.RemoveListener("PuzzleMatchesCollected", OnPuzzleMatchesCollected);
		Messenger<int,int>.RemoveListener("TrickDone", OnTrickDone);
		Messenger<int>.RemoveListener("LevelUp", OnLevelUp);
		Messenger.RemoveListener("PlayerFailedToJump", OnPlayerFailedToJump);
		Messenger.RemoveListener("PlayerHitGrey", OnPlayerHitGrey);
		Messenger.RemoveListener("TutorialChallengeComplete", OnTutorialChallengeComplete);
		Messenger.RemoveListener("UnlockedElite", OnUnlockedElite);
		Messenger.RemoveListener("TrickSafeFailed", OnTrickSafeFailed);
		Messenger<AudioClip,string>.RemoveListener("LoadedSound", OnLoadedSound);
	}
	
	/// <summary>
	/// Public entry for LoadedSound messages; a later clip under the same name, in any letter case,
	/// replaces the earlier one.
	/// </summary>
	public void OnLoadedSound(AudioClip ac, string name)
	{
		StoreSound(ac, name);
	}
	
	void StoreSound(AudioClip ac, string name)
	{
		// Lowercasing here and in PlaySound makes lookups case-insensitive: storing "Jump" and
		// playing "JUMP" both use the key "jump".
		string key = name.ToLower();
		sounds[key] = ac;
	}
	
	/// <summary>
	/// Runs from Start, after OnEnable has subscribed to LoadedSound. A clip loaded earlier under
	/// one of these keys is overwritten by the inspector clip, while one loaded later replaces the
	/// inspector clip.
	/// </summary>
	void LoadDefaultSounds()
	{
		StoreSound(matchSmall, "matchsmall");
		StoreSound(matchMedium, "matchmedium");
		StoreSound(matchLarge, "matchlarge");
		StoreSound(matchHuge, "matchhuge");
		StoreSound(matchBlack, "matchblack");
		StoreSound(jump, "jump");
		StoreSound(rail, "rail");
		StoreSound(goodLanding, "landsafe");
		StoreSound(badLanding, "landcrash");
		// The hit key reuses the clip already assigned to the hitColor source.
		StoreSound(hitColor.clip, "hit");
		// trickfail and hitgrey are two keys for the same clip.
		StoreSound(hitGrey, "trickfail");
		StoreSound(hitGrey, "hitgrey");
		StoreSound(hitGreyPro, "hitgreypro");
		StoreSound(hitBlack, "hitblack");
		StoreSound(overfillWarning, "overfillwarning");
		StoreSound(overfill, "overfill");
		StoreSound(trickDone, "trickdone");
		StoreSound(hugeJump, "crowdroar");
		StoreSound(levelUp1, "levelup");
		StoreSound(failedToJump, "jumpfail");
		StoreSound(airLoop, "jumploop");
	}
	
	/// <summary>
	/// Called by name through Invoke from PlaySound once the loop time has passed; also public so a
	/// loop can be cut short.
	/// </summary>
	public void StopLoop()
	{
		loopingAudioSource.Stop();
	}
	
	public void PlaySound(string name, float vol=1.0f, float pitch=1.0f, float loopSeconds=0)
	{
		// Same result as always lowercasing; the scan only avoids building a new string when the
		// name is already lowercase.
		if ( hasUpperCase(name) ) {
			name = name.ToLower();
		}
		if ( sounds.ContainsKey(name) ) {
			// Loop path: restarts the looping source with the new clip and pitch, does not apply
			// vol, and reschedules StopLoop. CancelInvoke drops any pending stop, so a 2-second
			// loop followed one second later by a 3-second loop plays until 3 seconds after the
			// second call.
			if ( loopSeconds > 0 ) {
				loopingAudioSource.Stop();
				loopingAudioSource.clip = sounds[name];
				loopingAudioSource.loop = true;
				loopingAudioSource.pitch = pitch;
				loopingAudioSource.Play();
				CancelInvoke("StopLoop");
				Invoke("StopLoop", loopSeconds);
			} else if ( pitch < 0.99f || pitch > 1.01f ) {
				pitchShiftingAudioSource.pitch = pitch;
				pitchShiftingAudioSource.PlayOneShot(sounds[name], vol);
			} else {
				audio.PlayOneShot(sounds[name], vol);
			} 
		} else {
			Debug.LogError("tried to play non-existing sound:"+name);
		}
	}
	
	/// <summary>
	/// Plays the matchMedium field directly rather than through the dictionary, so a LoadedSound
	/// entry for "matchmedium" does not change this sound.
	/// </summary>
	public void PlayPinataHitReward()
	{
		audio.PlayOneShot(matchMedium, 1.0f);
	}
	
	/// <summary>
	/// Chooses a grunt set by avatar name, using cartoon grunts for any unlisted name, then plays a
	/// random clip; Random.Range with int arguments excludes the upper bound, so indices run from 0
	/// to Length-1.
	/// </summary>
	public void PlayGrunt(string avatar)
	{
		AudioClip[] grunts = null;
		if ( avatar == "AvatarIphoneLady" ) {
			grunts = gruntsFemale;
		} else if ( avatar == "AvatarBear" ) {
			grunts = gruntsBear;
		} else if ( avatar == "AvatarRobot" ) {
			grunts = gruntsRobot;
		} else {
			grunts = gruntsCartoon;
		}
		audio.PlayOneShot(grunts[Random.Range(0,grunts.Length)]);
	}
	
	void OnTutorialChallengeComplete()
	{
		PlaySound("levelup");
	}
	
	void OnUnlockedElite()
	{
		PlaySound("levelup");
	}
	
	/// <summary>
	/// Subscribed but plays nothing; grey hits are voiced from OnTrafficCollected.
	/// </summary>
	void OnPlayerHitGrey()
	{
	}
	
	/// <summary>
	/// Uses unscaled real time, so the 0.4-second gap holds whatever Time.timeScale is. Because the
	/// stamp starts at zero, calls in the first 0.4 seconds after startup are dropped.
	/// </summary>
	void OnTrickSafeFailed()
	{
		//prevent failure sound from playing too much
		if ( Time.realtimeSinceStartup - lastTimeTrickFailedPlayed > 0.4f ) {
			PlaySound("trickfail");
			lastTimeTrickFailedPlayed = Time.realtimeSinceStartup;
		}
	}
	
	void OnPlayerFailedToJump()
	{
		PlaySound("jumpfail");
	}
	
	void OnLevelUp(int newLevel)
	{
		PlaySound("levelup");
	}
	
	void OnTrafficCollected(int colorID, int lane, Vector3 pos)
	{
		// Grey traffic plays a different clip for the Casual league than for every other league.
		if ( colorID == GreyColorID ) {
			if ( Game.Instance.GetLeague() == Game.Leagues.Casual ) {
				PlaySound("hitgrey");
			} else {
				PlaySound("hitgreypro");
			}
		} else {
			// Other colors raise the pitch as the puzzle fills, with 21 cells counting as full.
			// For example, 7 filled cells gives 7/21 = 0.33, a bonus of 0.67 and a pitch of 1.67,
			// while 21 or more gives pitch 3. An empty puzzle gives pitch 1, which PlaySound plays
			// on the default source.
			float percentPuzzleFull = (float)puzzle.numFilledCells / 21f;
			float pitchInstabilityBonus = 2 * Mathf.Clamp01(percentPuzzleFull);
			float pitch = 1 + pitchInstabilityBonus;
			PlaySound("hit", 1, pitch);
		}
	}
	
	void OnTrickDone(int trickID, int points)
	{
		PlaySound("trickdone");
	}
	
	void OnPlayerJumped(float airSeconds)
	{
		// Jumps longer than 1.2 seconds get the full set, including a jump loop that lasts exactly
		// the air time; shorter hops get only a quiet rail sound at 0.2 volume.
		if ( airSeconds > 1.2f ) {
			PlaySound("jump");
			PlaySound("rail");
			PlaySound("jumploop", 1, 1, airSeconds);
		} else {
			PlaySound("rail", 0.2f);
		}
		// The crowd roar needs less air time when gravity is above 0.5 (3.8 seconds) than at low
		// gravity (6 seconds).
		if ( CharacterManager.Instance.gravity > 0.5f ) {
			if ( airSeconds > 3.8f ) {
				PlaySound("crowdroar");
			}
		} else {
			if ( airSeconds > 6.0f ) {
				PlaySound("crowdroar");
			}
		}
	}
	
	void OnPlayerLandedFromDistanceTime(int dist, float airTime)
	{
		// Uses the same 1.2-second split as OnPlayerJumped: short hops land at 0.1 volume.
		if ( airTime > 1.2f ) {
			PlaySound("landsafe");
		} else {
			PlaySound("landsafe", 0.1f);
		}
	}
	
	/// <summary>
	/// Plays nothing; landing sounds come from OnPlayerLandedFromDistanceTime.
	/// </summary>
	void OnPlayerLanded()
	{
	}
	
	void OnPlayerCrashLanded()
	{
		PlaySound("landcrash");
	}
	
	void OnPuzzleOverfill()
	{
		PlaySound("overfill");
	}
	
	void OnPuzzleOverfillWarning()
	{
		PlaySound("overfillwarning");
	}
	
	void OnPuzzleMatchesCollected(float percentCellsMatched)
	{
		// Checked from the top down, so each band includes its lower edge: 0.55 plays matchmedium,
		// exactly 0.7 plays matchlarge, and anything below 0.4 plays matchsmall.
		if ( percentCellsMatched >= 0.9f ) {
			PlaySound("matchhuge");
		} else if ( percentCellsMatched >= 0.7f ) {
			PlaySound("matchlarge");
		} else if ( percentCellsMatched >= 0.4f ) {
			PlaySound("matchmedium");
		} else {
			PlaySound("matchsmall");
		}
	}
	
	/// <summary>
	/// Reports whether any character is uppercase; null or empty input gives false.
	/// </summary>
	bool hasUpperCase (string str)
	{
	    if ( string.IsNullOrEmpty (str) ) {
	        return false;
		}
		
	    for (int i = 0; i < str.Length; i++)
	        if ( char.IsUpper (str[i]) )
	            return true;
	 
	    return false;
	}
}
