/*
 * Drives the player's leg models once gameplay has started. It copies mesh, material and shadow
 * settings from a prototype object and hides the legs during tricks in first-person view. Each
 * frame it poses the ski legs and the main leg. The prototype can arrive before or after
 * GameplayStart_LateOne; both paths end in OnLegPrototypeReady with gameStarted set. Init runs
 * lazily in the first Update after the start and captures the rest poses that later blending uses.
 * After a landing, the pose jumps to the landing transforms and blends back to rest.
 */
using UnityEngine;

public class LegMover : MonoBehaviour {
    public Surfer surfer;
	public Transform RightLane;
	public Transform LeftLane;
	public Transform landingTransform;
	public Transform Leg;
	
	public Transform skiLegL;
	public Transform skiLegR;
	public Transform skiLegL_LandingTransform;
	public Transform skiLegR_LandingTransform;

    public Transform minimalLeg;
    public Renderer[] minimalLegRenderers;
	
	Vector3 skiLegL_normalPos;
    Vector3 skiLegR_normalPos;
    Quaternion skiLegL_normalRot;
    Quaternion skiLegR_normalRot;
	
	/// <summary>
	/// Rest local pose of Leg, captured in Init; minimalLeg is posed from the same values.
	/// </summary>
	Vector3 CenterLane_pos;
	Quaternion CenterLane_rot;
	
    bool legsShowing = true;
    bool isTricking = false;
    bool useSkis = false;
    GameObject proto = null;
    bool inited = false;
    bool gameStarted = false;
    /// <summary>
    /// Counts down from landingTickerDuration after a landing; the landing blend runs while it is
    /// above zero.
    /// </summary>
    float landingTicker = 0;
    float landingTickerDuration = 0.45f;
    public float posSpeed = 0.1f;
    public float rotSpeed = 0.1f;
    void OnEnable() {
        Messenger.AddListener(GameMsg.GameplayStart_LateOne, OnGameplayStart_LateOne);
        Messenger<int, float>.AddListener(GameMsg.PlayerLandedFromDistanceTime, OnPlayerLandedFromDistance);
        Messenger.AddListener(GameMsg.PlayerCrashLanded, OnPlayerCrashLanded);
        Messenger<int>.AddListener(GameMsg.TrickStarted, OnTrickStarted);
        Messenger<int, int>.AddListener(GameMsg.TrickDone, OnTrickEnded);
        Messenger<GameObject>.AddListener(LegPrototypeMsg.LegPrototypeReady, OnLegPrototypeReady);
    }

    void OnDisable() {
        Messenger.RemoveListener(GameMsg.GameplayStart_LateOne, OnGameplayStart_LateOne);
        Messenger<int, float>.RemoveListener(GameMsg.PlayerLandedFromDistanceTime, OnPlayerLandedFromDistance);
        Messenger.RemoveListener(GameMsg.PlayerCrashLanded, OnPlayerCrashLanded);
        Messenger<int>.RemoveListener(GameMsg.TrickStarted, OnTrickStarted);
        Messenger<int, int>.RemoveListener(GameMsg.TrickDone, OnTrickEnded);
        Messenger<GameObject>.RemoveListener(LegPrototypeMsg.LegPrototypeReady, OnLegPrototypeReady);
    }
    
    public void OnLegPrototypeReady(GameObject prototype) {
        proto = prototype;
        // Before gameplay starts the prototype is only stored; OnGameplayStart_LateOne replays
        // this call.
        if (gameStarted) {
            MeshFilter protoMeshFilter = proto.GetComponent<MeshFilter>();
            // The mesh is replaced only when the prototype has a non-empty mesh; material and
            // shadow settings are copied regardless.
            if (protoMeshFilter != null && protoMeshFilter.mesh != null && protoMeshFilter.mesh.vertexCount > 0) {
                Leg.GetComponent<MeshFilter>().mesh = protoMeshFilter.mesh;
            }
            Leg.renderer.material = proto.renderer.sharedMaterial;
            Leg.renderer.castShadows = proto.renderer.castShadows;
            Leg.renderer.receiveShadows = proto.renderer.receiveShadows;
        }
    }
    void Init() {
        
		useSkis = CharacterManager.Instance.useSkis;
        CenterLane_pos = Leg.localPosition;
        CenterLane_rot = Leg.localRotation;
        skiLegL_normalPos = skiLegL.localPosition;
        skiLegR_normalPos = skiLegR.localPosition;
        skiLegL_normalRot = skiLegL.localRotation;
        skiLegR_normalRot = skiLegR.localRotation;
        // All three renderers start hidden; ShowLegs turns them back on. Init does not touch
        // minimalLegRenderers.
        Leg.renderer.enabled = false;
        skiLegL.renderer.enabled = false;
        skiLegR.renderer.enabled = false;
        inited = true;
    }
    void OnGameplayStart_LateOne() {
        gameStarted = true;
        if (proto != null) {
            OnLegPrototypeReady(proto);
        }
    }
    void OnTrickStarted(int i) {
        isTricking = true;
        if (SkinManager.camType == SkinManager.eCameraType.firstPerson) {
            // isTricking is already set here, so ShowLegs hides the legs.
            ShowLegs(false);
        }
    }
    void OnTrickEnded(int i, int j) {
        isTricking = false;
        if (SkinManager.camType == SkinManager.eCameraType.firstPerson) {
            ShowLegs(true);
        }
    }
    
    void OnPlayerLandedFromDistance(int dist, float airTime) {
        // Only landings from a distance restart the landing blend; a crash landing just restores
        // visibility.
        landingTicker = landingTickerDuration;
        OnPlayerLanded();
    }
    void OnPlayerCrashLanded() {
        OnPlayerLanded();
    }
    void OnPlayerLanded() {
        // Clears the trick state on landing, so the legs reappear even if no TrickDone message
        // arrives.
        isTricking = false;
        if (SkinManager.camType == SkinManager.eCameraType.firstPerson) {
            ShowLegs(true);
        }
    }
    public void ShowLegs(bool show) {
        // While tricking in first-person, any request to show is turned into a hide.
        if (isTricking && SkinManager.camType == SkinManager.eCameraType.firstPerson) {
            show = false;
        }
        if (!show) {
            Leg.renderer.enabled = false;
            skiLegL.renderer.enabled = false;
            skiLegR.renderer.enabled = false;
            for (int i = 0; i < minimalLegRenderers.Length; i++) {
                minimalLegRenderers[i].enabled = false;
            }
        }
        else {
            // Skis and the normal leg are exclusive: skis show only the two ski renderers,
            // otherwise Leg and every minimal leg renderer show.
            if (useSkis) {
                skiLegL.renderer.enabled = true;
                skiLegR.renderer.enabled = true;
            }
            else {
                Leg.renderer.enabled = true;
                for (int i = 0; i < minimalLegRenderers.Length; i++) {
                    minimalLegRenderers[i].enabled = true;
                }
            }
        }
        
        legsShowing = show;
    }
    
    float prevPosFactor = 0;
    float prevRotFactor = 0;
    void Update() {
        
        if(!gameStarted) {
            return;
        }
        
        if (!inited) {
            Init();
        }
		
		Vector3 normalPos = CenterLane_pos;
		Quaternion normalRot = CenterLane_rot;
		
		// Left ski leg: its rest pose, blended toward its landing pose while the ticker runs.
		normalPos = skiLegL_normalPos;
		normalRot = skiLegL_normalRot;
		
        if (landingTicker > 0) {
			// f runs from 1 down to 0, so the pose starts at the landing transform and eases back
			// to rest: 0.15 s after landing the ticker is 0.3 and f is about 0.67.
			float f = landingTicker/landingTickerDuration;
            normalPos = Vector3.Lerp(normalPos, skiLegL_LandingTransform.localPosition, f);
            normalRot = Quaternion.Lerp(normalRot, skiLegL_LandingTransform.localRotation, f);
        }
        skiLegL.localPosition = normalPos;
        skiLegL.localRotation = normalRot;
		
        normalPos = skiLegR_normalPos;
        normalRot = skiLegR_normalRot;
        if (landingTicker > 0) {
			float f = landingTicker/landingTickerDuration;
            normalPos = Vector3.Lerp(normalPos, skiLegR_LandingTransform.localPosition, f);
            normalRot = Quaternion.Lerp(normalRot, skiLegR_LandingTransform.localRotation, f);
        }
        skiLegR.localPosition = normalPos;
        skiLegR.localRotation = normalRot;
		
        // The main leg and minimalLeg get the same pose.
        normalPos = CenterLane_pos;
        normalRot = CenterLane_rot;
        bool bIsBomb = false;
        
		if(!bIsBomb) {
			if (landingTicker > 0) {
				float f = landingTicker/landingTickerDuration;
				normalPos = Vector3.Lerp(normalPos, landingTransform.localPosition, f);
				normalRot = Quaternion.Lerp(normalRot, landingTransform.localRotation, f);
			}
			Leg.localPosition = normalPos;
			Leg.localRotation = normalRot;

            minimalLeg.localPosition = normalPos;
            minimalLeg.localRotation = normalRot;

		}
		else {
			Vector3 finalPos; 
			Quaternion finalRot;
			float posFactor = surfer.strafeCosmetic/3.0f;
			float rotFactor = surfer.strafeCosmetic/3.0f;
            if (!surfer.useAutoCenter) {
                posFactor = surfer.lean;
                rotFactor = surfer.lean;
            }
			float abspos = (prevPosFactor + (Time.deltaTime * posSpeed)*(posFactor - prevPosFactor));
			float absrot = (prevRotFactor + (Time.deltaTime * rotSpeed)*(rotFactor - prevRotFactor));
			if (abspos > 0) {
				finalPos = Vector3.Lerp(normalPos, RightLane.localPosition, abspos);
			}
			else {
				finalPos = Vector3.Lerp(normalPos, LeftLane.localPosition, -abspos);
			}
			
			if (absrot > 0) {
				finalRot = Quaternion.Lerp(normalRot, RightLane.localRotation, absrot);
			}
			else {
				finalRot = Quaternion.Lerp(normalRot, LeftLane.localRotation, -absrot);
			}
			if (landingTicker > 0) {
				float f = landingTicker/landingTickerDuration;
				finalPos = Vector3.Lerp(finalPos, landingTransform.localPosition, f);
				finalRot = Quaternion.Lerp(finalRot, landingTransform.localRotation, f);
			}		
			
			prevPosFactor = abspos;
			prevRotFactor = absrot;
			Leg.localPosition = finalPos;
			Leg.localRotation = finalRot;

            minimalLeg.localPosition = finalPos;
            minimalLeg.localRotation = finalRot;
		}
        if (landingTicker > 0) {
            // Decremented after posing, so it can end slightly below zero; every check uses > 0.
            landingTicker -= Time.deltaTime;
        }
    }
}
