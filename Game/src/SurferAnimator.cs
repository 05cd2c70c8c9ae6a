/*
 * Drives a surfer skeleton procedurally by blending each bone's local position and rotation
 * between same-named bones of separate pose rigs: squat, an optional normal, tall and trick. Start
 * walks this object's hierarchy once and pairs every bone with its match in each pose rig. Update
 * then moves standHeight toward a target chosen from jump, landing and trick-charge state, and
 * lerps every bone by it. Messenger events feed landing recovery, camera mode and the body
 * material. After the pose is set each frame, the upper arms are twisted by strafe and the rope
 * points are moved to the hands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SurferAnimator : MonoBehaviour {
	
	/// <summary>
	/// -1 selects the squat pose and 1 the tall pose; with a normal rig assigned, 0 is the normal
	/// pose.
	/// </summary>
	public float standHeight; //from -1 to 1
	public SurferAnimator squat;
	public SurferAnimator normal;
	public SurferAnimator tall;
	public SurferAnimator trick;
	public Surfer surfer;
	public SurferTricks surferTricks;
	public Renderer thirdPersonRenderer;
	public Transform leftHandRopePoint;
	public Transform rightHandRopePoint;
	/// <summary>
	/// One entry per bone under this transform in depth-first order, filled in Start; it stays null
	/// otherwise, and Update treats null as not ready.
	/// </summary>
	private List<animTransforms> animTargets;
	/// <summary>
	/// True when a normal rig is assigned; it switches Update to a two-segment blend that passes
	/// through the normal pose.
	/// </summary>
	private bool useMediumTallTarget;
	/// <summary>
	/// Per-second rate at which standHeight closes the gap to its target; Update cuts it to 40%
	/// when the surfer is lowering on the ground.
	/// </summary>
	public float heightChangeSpeed=10;
	private GameObject proto;
	private void OnEnable()
	{
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<int,float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger<bool>.AddListener("CameraIsNowExternal", OnCameraIsNowExternal);
		Messenger.AddListener("GameplayStart_LateOne", OnGameplayStart_LateOne);
		Messenger<GameObject>.AddListener("BodyPrototypeReady", OnBodyPrototypeReady);
	}
	private void OnDisable()
	{
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<int,float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger<bool>.RemoveListener("CameraIsNowExternal", OnCameraIsNowExternal);
		Messenger.RemoveListener("GameplayStart_LateOne", OnGameplayStart_LateOne);
		Messenger<GameObject>.RemoveListener("BodyPrototypeReady", OnBodyPrototypeReady);
	}
	
	private bool gameplayStarted = false;
	/// <summary>
	/// Keeps the prototype but copies its material and shadow settings only once gameplay has
	/// started. OnGameplayStart_LateOne replays a prototype that arrived earlier, so either message
	/// order ends with the settings applied.
	/// </summary>
	private void OnBodyPrototypeReady(GameObject prototype)
	{
		proto = prototype;
		if(gameplayStarted == true)
		{
			if (thirdPersonRenderer != null)
			{
				thirdPersonRenderer.sharedMaterial = proto.renderer.sharedMaterial;
				thirdPersonRenderer.castShadows = proto.renderer.castShadows;
				thirdPersonRenderer.receiveShadows = proto.renderer.receiveShadows;
			}
		}
	}

	void OnGameplayStart_LateOne()
	{
		gameplayStarted = true;
		if (proto != null)
		{
			OnBodyPrototypeReady(proto);
		}
		// Switching this object off runs OnDisable, which removes every listener added in
		// OnEnable.
		if (SkinManager.showSurfer == false)
		{
			thirdPersonRenderer.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}
	}


	void OnCameraIsNowExternal(bool isExternal)
	{
		// The third-person body is drawn only while the camera is external.
		thirdPersonRenderer.enabled = isExternal;
	}
	
	/// <summary>
	/// Maps every transform name in the subtree, depth first, to its transform. A duplicate name is
	/// logged and then Add throws, so each pose rig needs unique bone names.
	/// </summary>
	void PopulateTransformDictionary(Transform trans, ref Dictionary<string,Transform> dict)
	{
		if(dict.ContainsKey(trans.name))
		{
			Debug.LogError("dict already contains key:" + trans.name);
		}
		dict.Add(trans.name,trans);
		for(int i =0; i<trans.childCount; i++)
		{
			PopulateTransformDictionary(trans.GetChild(i), ref dict);
		}
	}
	private Transform transRightHand;
	private Transform transLeftHand;
	private Transform transLeftUpperArm;
	private Transform transRightUpperArm;
	void Start()
	{
		// squat and tall are required; without them the animator switches itself off, animTargets
		// stays null and Update does nothing.
		if(squat == null || tall == null)
		{
			gameObject.SetActive(false); //this will happen if we don't have the squat and tall defined, but we do have the medium instead
			return;
		}
		if(normal != null)
		{
			useMediumTallTarget = true;
		}
		Dictionary<string,Transform> medTransforms = new Dictionary<string, Transform>();
		if(useMediumTallTarget)
		{
			PopulateTransformDictionary(normal.transform, ref medTransforms);
		}
		Dictionary<string,Transform> squatTransforms = new Dictionary<string, Transform>();
		PopulateTransformDictionary(squat.transform, ref squatTransforms);
		
		Dictionary<string,Transform> tallTransforms = new Dictionary<string, Transform>();
		PopulateTransformDictionary(tall.transform, ref tallTransforms);
		
		Dictionary<string,Transform> trickTransforms = new Dictionary<string, Transform>();
		PopulateTransformDictionary(trick.transform, ref trickTransforms);
		
		animTargets = new List<animTransforms>();
		AddAnimTargets(transform, animTargets, medTransforms, squatTransforms, tallTransforms, trickTransforms);

	}
	
	/// <summary>
	/// Builds one entry per bone of this skeleton, holding the same-named bone from each pose rig.
	/// The dictionary indexers throw if a rig lacks a name, so every rig must contain every bone
	/// here. The hand and upper-arm bones are cached along the way for the strafe twist and the
	/// rope points.
	/// </summary>
	void AddAnimTargets(Transform trans, List<animTransforms> ats, Dictionary<string,Transform> normalTransforms, Dictionary<string,Transform> squatTransforms, Dictionary<string,Transform> tallTransforms, Dictionary<string,Transform> trickTransforms)
	{
		animTransforms at = new animTransforms();
		at.myTransform = trans;
	
		if(trans.name == "Bip01 R Hand") 
		{
			transRightHand = trans;
		}
		else if(trans.name == "Bip01 L Hand")
		{
			transLeftHand = trans;
		}
		else if (trans.name == "Bip01 L UpperArm")
		{
			transLeftUpperArm = trans;
		}
		else if (trans.name == "Bip01 R UpperArm")
		{
			transRightUpperArm = trans;
		}
		if(useMediumTallTarget)
		{
			at.normalTransform = normalTransforms[trans.name];
		}
		at.squatTransform = squatTransforms[trans.name];
		at.tallTransform = tallTransforms[trans.name];
		at.trickTransform = trickTransforms[trans.name];
		
		ats.Add(at);
		for(int i =0; i<trans.childCount; i++)
		{
			AddAnimTargets(trans.GetChild(i), ats, normalTransforms, squatTransforms, tallTransforms, trickTransforms);
		}
	}
	
	void TransformLerp(ref Transform target, Transform from, Transform to, float f)
	{
		target.localPosition = Vector3.Lerp(from.localPosition, to.localPosition, f);
		target.localRotation = Quaternion.Lerp(from.localRotation, to.localRotation, f);
	}
	
	struct animTransforms {public Transform myTransform; public Transform normalTransform; public Transform squatTransform; public Transform tallTransform; public Transform trickTransform;}
	
	void OnPlayerJumped(float airTime)
	{
	}

	void OnPlayerLanded()
	{
		// Each landing forces a full squat for half a second through the coroutine below, and each
		// one starts its own timer.
		recoveringFromLanding = true;
		StartCoroutine(RecoverFromLandingCO());
	}
	
	IEnumerator RecoverFromLandingCO()
	{
		yield return new WaitForSeconds(0.5f);
		recoveringFromLanding = false;
	}

	void OnPlayerLandedFromDistance(int i, float f)
	{
		OnPlayerLanded();
	}
	void OnPlayerCrashLanded()
	{
		OnPlayerLanded();
	}

	private bool recoveringFromLanding;
	private bool prevIsJumping;
	void Update()
	{
		if(animTargets != null)
		{
			bool bIsJumping = surfer.isJumping;
			bool bIsTricking = surferTricks.trickID >0;
			//on first frame of getting airborne, be in tall mode
			if(bIsJumping && prevIsJumping == false)
			{
				standHeight = 1;
			}
			else if(recoveringFromLanding || (bIsJumping == false && prevIsJumping))
			{
				// Landing recovery and the first grounded frame after a jump snap straight to full
				// squat, with no easing.
				standHeight = -1;
			}
			else
			{
				// Otherwise the height eases toward a target: squat while charging a trick on the
				// ground or after 0.2 s in the air, and tall otherwise. At exactly 0.2 s neither
				// airborne branch matches, so the target stays tall.
				float desiredHeight = 1;
				if(bIsJumping == false && surferTricks.GetIsTrickCharging())
				{
					desiredHeight = -1;
				}
				else if(bIsJumping && surfer.airborneSecondsSoFar < 0.2f)
				{
					desiredHeight = 1;
				}
				else if(bIsJumping && surfer.airborneSecondsSoFar > 0.2f)
				{
					desiredHeight = -1;
				}
				float heightChangeSpeedMod = heightChangeSpeed;
				if(!bIsJumping && desiredHeight < standHeight)
				{
					heightChangeSpeedMod *=0.4f;
				}
				// Exponential approach. With speed 10 and a 0.02 s frame, going from 1 toward -1
				// on the ground uses a rate of 4, giving 1 + 4*0.02*(-2) = 0.84; in the air the
				// same step reaches 0.6.
				standHeight = standHeight + heightChangeSpeedMod * Time.deltaTime * (desiredHeight - standHeight);
			}
			// Stored only after the edge checks above, so those checks compare against the
			// previous frame's value.
			prevIsJumping = bIsJumping;
			float fTarget = 0;
			// A trick overrides standHeight and shows the trick pose in full; with a factor of 1
			// the squat source has no effect.
			if(bIsTricking)
			{
				fTarget = 1.0f;
				for(int i=0; i<animTargets.Count; i++)
				{
					Transform targetTrans = animTargets[i].myTransform;
					TransformLerp(ref targetTrans, animTargets[i].squatTransform, animTargets[i].trickTransform, fTarget);
				}
			}
			else if(!useMediumTallTarget)
			{
				// Maps -1..1 onto 0..1: -1 gives the squat pose, 0 the halfway blend and 1 the
				// tall pose.
				fTarget = standHeight+1;
				fTarget *= 0.5f;
				for(int i=0; i<animTargets.Count; i++)
				{
					Transform targetTrans = animTargets[i].myTransform;
					TransformLerp(ref targetTrans, animTargets[i].squatTransform, animTargets[i].tallTransform, fTarget);
				}
			}
			else
			{
				// With a normal rig, negative values blend from normal toward squat by
				// |standHeight| and positive values from normal toward tall; for example, -0.5
				// sits halfway between normal and squat.
				if(standHeight <=0)
				{
					fTarget = Mathf.Clamp01(Mathf.Abs(standHeight)); 
					for(int i=0; i<animTargets.Count; i++)
					{
						Transform targetTrans = animTargets[i].myTransform;
						TransformLerp(ref targetTrans, animTargets[i].normalTransform, animTargets[i].squatTransform, fTarget);
					}
				}
				else
				{
					fTarget = Mathf.Clamp01(standHeight);
					for(int i=0; i<animTargets.Count; i++)
					{
						Transform targetTrans = animTargets[i].myTransform;
						TransformLerp(ref targetTrans, animTargets[i].normalTransform, animTargets[i].tallTransform, fTarget);
					}				
				}
			}
			
			
			// These twists are added after the lerp has overwritten localRotation this frame, so
			// they don't build up across frames. A strafe of -4.5 gives a -60 degree turn about
			// world up; the fraction is not clamped, so larger strafe turns further.
			if(transRightUpperArm != null && surfer.strafe < 0) //left
			{
				float angleFrac = surfer.strafe/-4.5f ;
				transRightUpperArm.Rotate(Vector3.up, -60 * angleFrac, Space.World);
			}
			if (transLeftUpperArm != null && surfer.strafe > 0) //right
			{
				float angleFrac = surfer.strafe/4.5f ;
				transLeftUpperArm.Rotate(Vector3.up, 45 * angleFrac, Space.World);
				transLeftUpperArm.Rotate(Vector3.forward, -20 * angleFrac, Space.World);
			}
			
			
			// Rope points copy the hand positions after the final pose, including the arm twist.
			if(leftHandRopePoint != null && transLeftHand != null)
			{
				leftHandRopePoint.position = transLeftHand.position;
			}
			
			if(rightHandRopePoint != null && transRightHand != null)
			{
				rightHandRopePoint.position = transRightHand.position;
			}
		}
	}
}
