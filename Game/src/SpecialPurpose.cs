/*
 * Reads controller and mouse input each frame for two actions: launching a held special block
 * through PuzzleTransitionBlocks, and choosing a push direction that other code reads through
 * GetPushDirection. Button bindings come from Game and are fetched again whenever a
 * ControlMethodChanged message arrives. SetScoopOccupant stores the block that Update later
 * launches, and LaunchPowerup forwards GridFiller blocks as a LaunchPowerup broadcast.
 */
using UnityEngine;

public class SpecialPurpose : MonoBehaviour {
	
	private static SpecialPurpose s_Instance = null; 
	public		PuzzleTransitionBlocks	transitionBlocks;
	public		Surfer	surfer;
	private		int		pushDirection;
	
	/// <summary>
	/// Cached scene lookup that returns null when no instance exists, warning only in the editor.
	/// </summary>
	public static SpecialPurpose instance
	{
		get {
			if ( s_Instance == null ) {
				s_Instance = FindObjectOfType(typeof(SpecialPurpose)) as SpecialPurpose;
				if ( s_Instance == null && Application.isEditor ) {
					Debug.LogWarning("Could not locate a SpecialPurpose object. You should have exactly one SpecialPurpose in the scene.");
				}
			}

			return s_Instance;
		}
	}
	
	public static bool Exists()
	{
		if ( s_Instance == null ) {
			s_Instance = FindObjectOfType(typeof(SpecialPurpose)) as SpecialPurpose;
		}
			
		return ( s_Instance != null );
	}
	
	KeyCode strA;
	KeyCode strX;
	KeyCode strB;
	KeyCode strY;
	KeyCode strRB;
	KeyCode strLB;
	string DPadH;
	string Horizontal2;
	
	// Use this for initialization
	void Start () {
		GetKeyCodes();
	}
	
	void GetKeyCodes()
	{
		Horizontal2 = Game.Instance.GetRStickH();
		strA = Game.Instance.GetAkeycode();
		strX = Game.Instance.GetXkeycode();
		strY = Game.Instance.GetYkeycode();
		strB = Game.Instance.GetBkeycode();
		strRB = Game.Instance.GetRBkeycode();
		strLB = Game.Instance.GetLBkeycode();
		DPadH = Game.Instance.GetDPADH();
	}
	
	/// <summary>
	/// The mouse flag is not used here; the bindings are simply reloaded.
	/// </summary>
	public void OnControlMethodChanged(bool isMouse)
	{
		GetKeyCodes();
	}

	void OnEnable()
	{
		Messenger<bool>.AddListener( "ControlMethodChanged", OnControlMethodChanged );
	}
	
	void OnDisable()
	{
		Messenger<bool>.RemoveListener( "ControlMethodChanged", OnControlMethodChanged );
	}
	
	public int GetPushDirection()
	{
		return pushDirection;
	}
		
	/// <summary>
	/// Only GridFiller is broadcast; None and any other type do nothing.
	/// </summary>
	public static void LaunchPowerup(TrafficGenerator.SpecialBlockType powerupType)
	{
		switch ( powerupType ) {
		case TrafficGenerator.SpecialBlockType.None:
			break;
		case TrafficGenerator.SpecialBlockType.GridFiller:
			Messenger<TrafficGenerator.SpecialBlockType>.Broadcast( "LaunchPowerup", powerupType);
			break;
		}
	}
	
	public bool isScooping = false;
	TrafficGenerator.SpecialBlockType scoopOccupant;
	
	/// <summary>
	/// Update recomputes isScooping every frame, so clearing it here lasts only until the next
	/// Update.
	/// </summary>
	public void SetScoopOccupant( TrafficGenerator.SpecialBlockType powerupType )
	{
		scoopOccupant = powerupType;
		isScooping = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		bool isMouseControl = Game.Instance.GetIsMouseControl();
		
		// isScooping ends up true only in frames where scooping is allowed and no block is held.
		isScooping = false;
	
		if ( CharacterManager.Instance.canScoop ) {
			if ( scoopOccupant == TrafficGenerator.SpecialBlockType.None ) {
		    	isScooping = true;
			} else {
				// The launch direction follows the surfer's strafe beyond ±1, so a strafe of 1.5
				// gives 1 and 0.5 gives 0. The block starts at the strafe offset. LB also drives
				// pushing below, so one press can launch and push in the same frame.
				if ( Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(strLB) ) {
					int direction = 0;
					if ( surfer.strafe > 1.0f ) {
						direction = 1;
					} else if ( surfer.strafe < -1.0f ) {
						direction = -1;
					}
					transitionBlocks.Launch(7, direction, direction, 0, new Vector3(surfer.strafe, 0.4f, 0), false);
					scoopOccupant = TrafficGenerator.SpecialBlockType.None;
		    	}
			}
		}
		
		// Recomputed from zero each frame. Sources are checked in order: mouse buttons, then
		// shoulder buttons, then triggers, then the right stick, and the first nonzero source
		// wins.
		pushDirection = 0;
		if ( CharacterManager.Instance.canPush ) {
			if ( isMouseControl ) {
				if ( Input.GetMouseButton(0) ) {
					pushDirection = -1;
				} else if ( Input.GetMouseButton(1) ) {
					pushDirection = 1;
				}
			} else {
				if ( Input.GetKey(strLB) ) {
					pushDirection = -1;
				} else if ( Input.GetKey(strRB) ) {
					pushDirection = 1;
				}
				if ( pushDirection == 0 ) {
					// The square root keeps the sign once it is restored, so only the sign
					// decides: any negative trigger reading gives 1 and any positive one gives -1,
					// with no threshold in this code.
					float trigger = Mathf.Sqrt( Mathf.Abs(Input.GetAxisRaw("Triggers")) );
					if ( Input.GetAxisRaw("Triggers") < 0 ) {
						trigger = -trigger;
					}
					if ( trigger < 0.0f )
					{   
						pushDirection = 1;
					}
					if ( trigger > 0.0f )
					{
						pushDirection = -1;
					}
				} 
				if ( pushDirection == 0 ) {
					// Same sign test for the right stick, but the mapping is not inverted: a
					// positive reading gives 1.
					float rightStickH = Mathf.Sqrt( Mathf.Abs( Input.GetAxisRaw(Horizontal2) ) );
					if ( Input.GetAxisRaw(Horizontal2) < 0 ) {
						rightStickH = -rightStickH;
					}       
					if ( rightStickH > 0.0f )
					{
						pushDirection = 1;
					}
					if ( rightStickH < 0.0f )
					{
						pushDirection = -1;
					} 
				}
			}
		}
	}
}
