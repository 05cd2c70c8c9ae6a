/*
 * Switches a surfer model between separate stand and squat mesh renderers, or skier ones when skis
 * are selected, according to camera mode, hide requests, and jump and landing state. Start picks
 * the renderer pair. When skis are used, it repoints the surfer fields at the skier renderers, so
 * every later method works on whichever pair is active. Messenger events and Msg-named calls
 * toggle visibility, and a body prototype supplies the squat renderer's mesh and material.
 */
using UnityEngine;

public class SurferCharacter : MonoBehaviour {
	public MeshRenderer surferStandRenderer;
	public MeshRenderer surferSquatRenderer;
	public MeshRenderer surferBoardRenderer;
	public MeshRenderer surferBoardTextRenderer;
	public SurferTricks surferTricks;
	public MeshRenderer skierStandRenderer;
	public MeshRenderer skierSquatRenderer;
	public bool isRival;

	private float armRotation;
	
	bool isJumping;
	bool isTrickCharging;
	Vector3 myHeadStandPosition;
	Vector3 myHeadSquatPosition;
	Vector3 myArmStandPosition;
	Vector3 myArmSquatPosition;
	bool HideMe = false;
	void Start()
	{
		if(CharacterManager.Instance.useSkis)
		{
			surferStandRenderer.enabled = false;
			surferSquatRenderer.enabled = false;
			surferStandRenderer = skierStandRenderer;
			surferSquatRenderer = skierSquatRenderer;
			surferStandRenderer.enabled = true;
			surferSquatRenderer.enabled = false;
		}
		else
		{
			skierStandRenderer.enabled = false;
			skierSquatRenderer.enabled = false;
			surferStandRenderer.enabled = true;
			surferSquatRenderer.enabled = false;
		}
	}
	

	void OnEnable()
	{
		Messenger<int>.AddListener("LevelUp", OnLevelUp);
		Messenger<bool>.AddListener("CameraIsNowExternal", OnCameraIsNowExternal);
		Messenger<bool>.AddListener("HideSurfer", OnHideSurfer);
		Messenger<GameObject>.AddListener("BodyPrototypeReady", OnBodyPrototypeReady);
	}
	
	void OnDisable()
	{
		Messenger<int>.RemoveListener("LevelUp", OnLevelUp);
		Messenger<bool>.RemoveListener("CameraIsNowExternal", OnCameraIsNowExternal);
		Messenger<bool>.RemoveListener("HideSurfer", OnHideSurfer);
		Messenger<GameObject>.RemoveListener("BodyPrototypeReady", OnBodyPrototypeReady);
	}
	private void OnHideSurfer(bool dohide)
	{
		// Unhiding only clears the flag; the renderers come back on at the next external-camera
		// message or squat.
		HideMe = dohide;
		if(dohide) 
		{
			surferStandRenderer.enabled = false;
			surferSquatRenderer.enabled = false;
		}
	}
	
	bool isCameraExternal = true;
	void OnCameraIsNowExternal(bool isCameraExternalNew)
	{
		// A rival's model counts as always external, so it stays visible when the camera goes
		// internal.
		isCameraExternal = isCameraExternalNew || isRival;
		if(!isCameraExternal)
		{
			surferStandRenderer.enabled = false;
			surferSquatRenderer.enabled = false;
		}
		else
		{
			// Only the squat renderer is turned on here; the stand renderer is left as it was.
			if(HideMe == false)
			{
				surferSquatRenderer.enabled = true;
			}
		}
		
	}
	
	void OnLevelUp(int newLevel)
	{
	}

    public void OnBodyPrototypeReady(GameObject proto)
	{
        // The mesh is copied only when the prototype has one, but the material and shadow settings
        // are copied regardless, all onto the squat renderer.
        var meshFilter = proto.GetComponent<MeshFilter>();
        if(meshFilter != null && meshFilter.mesh != null)
        {
            surferSquatRenderer.gameObject.GetComponent<MeshFilter>().mesh = meshFilter.mesh;
        }

		surferSquatRenderer.sharedMaterial = proto.renderer.sharedMaterial;
		surferSquatRenderer.castShadows = proto.renderer.castShadows;
		surferSquatRenderer.receiveShadows = proto.renderer.receiveShadows;
	}
	public void ChangeColorForTime(Color newColor, float timeToRevert)
	{
	}	
	
	public void SetModelRotation(Quaternion q)
	{
		this.transform.localRotation = q;
	}
	public void SetExtraHeightForWake(float y)
	{
		this.transform.localPosition = new Vector3(0,y,0);
	}
	public void SetCharacterAnimationAngles(float modelSpin, bool bLeftOfWake, float desiredLean)
	{

		float dir = 0;
		if((bLeftOfWake && desiredLean <= 0) || (!bLeftOfWake && desiredLean >=0))
		{
			dir = -1.5f * modelSpin;
		}

	}
	
	void StandUp()
	{
	}
	
	void Squat()
	{
		// Needs an external camera, no jump in progress and no hide request.
		if(isCameraExternal && !isJumping && HideMe ==false)
		{
			surferStandRenderer.enabled = false;
			surferSquatRenderer.enabled = true;
		}
	}
	
	void MsgJumped()
	{
		isJumping = true;
		isCameraExternal = true;
	}
	
	void MsgLanded()
	{
		// Squat runs before isCameraExternal is cleared, so after MsgJumped has set it true,
		// landing shows the squat model.
		isJumping = false;
		Squat();
		isCameraExternal = false;
		this.Invoke("StandUp", 0.85f);
	}
	
	void MsgCrashLanded()
	{
		isCameraExternal = false;
		isJumping = false;
	}
}
