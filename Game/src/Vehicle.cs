/*
 * Drives the vehicle model under a surfer: it holds a normal model and optional air and water
 * models as children, and swaps between them through ChangeVehicleState. Messenger events supply
 * the models and parameters and report jumps and landings. A long jump schedules the air model.
 * Landing, or a three-second timer, picks normal or water from the highway's tilt ahead. Each
 * frame, UpdateManual (with a surfer) or LateUpdate (without one) sets height, lateral position
 * and roll from strafe, and then stores prevStrafe for the next frame.
 */
using UnityEngine;

public class Vehicle : MonoBehaviour {

	public Surfer surfer;
	public float minHeight;
	public float maxHeight;
	public Transform hoverPhysics;
	public Rooster rooster;
	public AudioClip vehicleChange;
	public SurferTricks surferTricks;

	public VehicleParams vps;

	public GameObject vehicle;
	private GameObject airVehicle;
	private GameObject waterVehicle;

	enum VEHICLEMODE {
		normal = 0,
		air = 1,
		water = 2
	}
	/// <summary>
	/// Starts as normal, the enum's zero value, so a first request for normal returns in
	/// ChangeVehicleState without touching any object.
	/// </summary>
	private VEHICLEMODE vehiclemode;

	private bool isJumping = false;
	private float transformCheckCounter = 0f;

	public float rollAngleScaler = 1f;
	public float maxRollAngle = 90f;
	public float rollAngleSpeed = 11f;
	public float rollAngleSpeed_strafeScaler = 1f;
	public float cosmeticStrafeSpeed = 11f;
	private float prevStrafe = 0;
	private float rollAngle = 0f;

	public bool useWaterRooster = true;
	private float strafe = 0f;

	// start func
	void Awake () {
		// These defaults stay in vps only; the minHeight, maxHeight and useWaterRooster fields are
		// overwritten only by OnSetVehicle.
		vps = new VehicleParams();
		vps.minHeight = 0.23f;
		vps.maxHeight = 0.23f;
		vps.useRooster = true;
		vps.waterRoosterZOffset = -1.04f;
		vps.smoothTilting = true;
		vps.tiltingSpeed = 10f;
		vps.maxTiltingOffset = -20f;
	}
	void OnEnable () {
		Messenger<GameObject,VehicleParams>.AddListener("SetVehicle", OnSetVehicle);
		Messenger<GameObject>.AddListener("SetAirVehicle", OnSetAirVehicle);
		Messenger<GameObject>.AddListener("SetWaterVehicle", OnSetWaterVehicle);
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<int,float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger<bool>.AddListener("HideVehicle", OnHideVehicle);
	}
	void OnDisable () {
		Messenger<GameObject,VehicleParams>.RemoveListener("SetVehicle", OnSetVehicle);
		Messenger<GameObject>.RemoveListener("SetAirVehicle", OnSetAirVehicle);
		Messenger<GameObject>.RemoveListener("SetWaterVehicle", OnSetWaterVehicle);
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<int,float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger<bool>.RemoveListener("HideVehicle", OnHideVehicle);
	}

	// event funcs
	void OnHideVehicle (bool hide) {
		if (surfer != null && hide) {
			// Only a vehicle with a surfer is hidden, and passing false never reactivates it.
			gameObject.SetActive(false);
		}
	}
	void OnSetAirVehicle (GameObject go) {
		if (go != null) {
			// Setting parent keeps the world position, so the local position is saved and restored
			// to keep the model's offset relative to this transform.
			Vector3 temp = go.transform.localPosition;
			go.transform.parent = transform;
			go.transform.localPosition = temp;
			airVehicle = go;
			airVehicle.SetActiveRecursively(false);
		}
	}
	void OnSetWaterVehicle (GameObject go) {
		if (go != null) {
			Vector3 temp = go.transform.localPosition;
			go.transform.parent = transform;
			go.transform.localPosition = temp;
			waterVehicle = go;
			waterVehicle.SetActiveRecursively(false);
		}
	}
	void OnSetVehicle (GameObject go, VehicleParams vparams) {
		// A null model disables this component and deactivates the object tree; otherwise the
		// parameters are applied and the model is parented here.
		if (go != null) {
			vps = vparams;

			// action vehicle params
			minHeight = vparams.minHeight;
			maxHeight = vparams.maxHeight;
				useWaterRooster = vparams.useRooster;
			rooster.ringPositionOffset = vparams.waterRoosterZOffset;
			
			// The parent's AttachToHighway settings are written only when smoothTilting is true;
			// otherwise they keep their current values.
			if (vparams.smoothTilting) {
				transform.parent.gameObject.GetComponent<AttachToHighway>().smoothTilting = true;
				transform.parent.gameObject.GetComponent<AttachToHighway>().smoothTiltSpeed = vparams.tiltingSpeed;
				transform.parent.gameObject.GetComponent<AttachToHighway>().smoothTilt_MaxOffset = vparams.maxTiltingOffset;
			}

			// setup go
			Vector3 temp = go.transform.localPosition;
			go.transform.parent = transform;
			go.transform.localPosition = temp;
			vehicle = go;
		}
		else {
			enabled = false;
			gameObject.SetActiveRecursively(false);
		}
	}
	void OnPlayerJumped (float airTime) {
		isJumping = true;
		// Only jumps longer than 2.5 seconds switch to the air model, one second after takeoff;
		// landing within that second cancels the switch.
		if (airTime > 2.5f) {
			Invoke("TransformToAir", 1f);
		}
	}
	void OnPlayerLanded () {
		isJumping = false;
		CancelInvoke("TransformToAir");
		TransformToGround();
	}
	void OnPlayerLandedFromDistance (int i, float f) {
		OnPlayerLanded();
	}
	void OnPlayerCrashLanded () {
		OnPlayerLanded();
	}

	void ChangeVehicleState (VEHICLEMODE newmode) {
		// Does nothing without a main vehicle or when the mode is already current; each branch
		// shows one model, hides the others and sizes the rooster.
		if (vehicle != null && newmode != vehiclemode) {
			switch (newmode) {
			case VEHICLEMODE.normal:
				vehiclemode = VEHICLEMODE.normal;
				vehicle.SetActiveRecursively(true);
				if (airVehicle != null)
					airVehicle.SetActiveRecursively(false);
				if (waterVehicle != null)
					waterVehicle.SetActiveRecursively(false);
				if (useWaterRooster) {
					rooster.gameObject.SetActiveRecursively(true);
					rooster.SetSizeScaler(1f);
				}
				else {
					rooster.SetSizeScaler(0f);
				}
				if (waterVehicle != null || airVehicle != null) {
					audio.PlayOneShot(vehicleChange);
				}
				break;
			case VEHICLEMODE.water:
				if (waterVehicle != null) {
					vehiclemode = VEHICLEMODE.water;
					vehicle.SetActiveRecursively(false);
					if (airVehicle != null)
						airVehicle.SetActiveRecursively(false);
					if (waterVehicle != null)
						waterVehicle.SetActiveRecursively(true);
					rooster.gameObject.SetActiveRecursively(true);
					rooster.SetSizeScaler(1f);
					audio.PlayOneShot(vehicleChange);
				}
				else {	// setup for next transition
					// Without the requested model the vehicle falls back to normal, and wasNormal
					// keeps the change sound silent when it was already normal.
					bool wasNormal = vehiclemode == VEHICLEMODE.normal;
					vehiclemode = VEHICLEMODE.normal;
					vehicle.SetActiveRecursively(true);
					if (airVehicle != null)
						airVehicle.SetActiveRecursively(false);
					if (waterVehicle != null)
						waterVehicle.SetActiveRecursively(false);
					if (useWaterRooster) {
						rooster.gameObject.SetActiveRecursively(true);
						rooster.SetSizeScaler(1f);
					}
					else {
						rooster.SetSizeScaler(0f);
					}
					if (!wasNormal && (waterVehicle != null || airVehicle != null)) {
						audio.PlayOneShot(vehicleChange);
					}
				}
				break;
			case VEHICLEMODE.air:
				if (airVehicle != null) {
					vehiclemode = VEHICLEMODE.air;
					vehicle.SetActiveRecursively(false);
					if (airVehicle != null)
						airVehicle.SetActiveRecursively(true);
					if (waterVehicle != null)
						waterVehicle.SetActiveRecursively(false);
					rooster.SetSizeScaler(0f);
					audio.PlayOneShot(vehicleChange);
				}
				else {	// setup for next transition
					bool wasNormal = vehiclemode == VEHICLEMODE.normal;
					vehiclemode = VEHICLEMODE.normal;
					vehicle.SetActiveRecursively(true);
					if (airVehicle != null)
						airVehicle.SetActiveRecursively(false);
					if (waterVehicle != null)
						waterVehicle.SetActiveRecursively(false);
					if (useWaterRooster) {
						rooster.gameObject.SetActiveRecursively(true);
						rooster.SetSizeScaler(1f);
					}
					else {
						rooster.SetSizeScaler(0f);
					}
					if (!wasNormal && (waterVehicle != null || airVehicle != null)) {
						audio.PlayOneShot(vehicleChange);
					}
				}
				break;
			}
		}
	}
	void TransformToAir () {
		ChangeVehicleState(VEHICLEMODE.air);
	}
	void TransformToGround () {
		// Both landing and the periodic check restart the 3-second wait here; the mode is only
		// chosen when not airborne.
		transformCheckCounter = 0f;
		if (!isJumping) {
			// Averages the tilt over rings spanning 3 from the current ring; a positive average
			// picks normal, zero or negative picks water, e.g. -2 selects water.
			Highway.TwoInts startEndRings = Highway.Instance.FindStartEndSpanForDuration(SongSync.Playhead.iCurrentRing, 0f, 3f);
			float averageFutureTilt = Highway.Instance.GetAverageTilt(startEndRings.start, startEndRings.end);
			ChangeVehicleState(averageFutureTilt > 0 ? VEHICLEMODE.normal : VEHICLEMODE.water);
		}
	}

	/// <summary>
	/// Per-frame update for a vehicle with a surfer; it reads surfer.strafe and surferTricks, so
	/// both must be assigned.
	/// </summary>
	public void UpdateManual () {
		transformCheckCounter += Time.deltaTime;
		if (transformCheckCounter > 3f) {
			TransformToGround();
		}

		float currentStrafe = surfer.strafe;
		if (Game.Instance.GetIsMouseControl()) {
			strafe = currentStrafe;
		}
		else {
			// Eases toward the surfer's strafe, e.g. from 0 toward 1 with cosmeticStrafeSpeed 11
			// at deltaTime 0.02 it moves 0.22; mouse control takes the value directly.
			strafe = strafe + (currentStrafe - strafe) * cosmeticStrafeSpeed * Time.deltaTime;
		}

		// handle dynamic height
		ApplyDynamicHeight();

		// handle trick rotation
		float trickRollAngle = 0f;
		// Trick spins apply only while jumping as age × turns × 360, e.g. trick 2 at age 0.5 gives
		// 540 degrees; other IDs add nothing.
		if (surferTricks.trickID > 0) {
			if (isJumping) {
				float age = surferTricks.GetTrickAge();
				switch (surferTricks.trickID) {
				case 1:
					trickRollAngle = age * 1f * 360f;
					break;
				case 2:
					trickRollAngle = age * 3f * 360f;
					break;
				case 3:
					trickRollAngle = age * 5f * 360f;
					break;
				case 4:
					trickRollAngle = age * 11f * 360f;
					break;
				}
			}
		}

		// handle rotation logic
		ApplyRotationFromStrafeDelta(trickRollAngle);

		// handle rooster logic
		if (useWaterRooster) {
			rooster.strafe = strafe;
		}

		prevStrafe = strafe;
	}
	

	void LateUpdate () {
		// Only vehicles without a surfer update here, and only once gameplay has started.
		if (surfer != null || !Game.Instance.gameplayStarted) {
			return;
		}

		Vector3 localPosition = transform.localPosition;
		strafe = localPosition.x;

		// handle dynamic height
		ApplyDynamicHeight();

		// handle trick rotation
		float trickRollAngle = 0f;

		// handle rotation logic
		ApplyRotationFromStrafeDelta(trickRollAngle);

		// handle rooster logic
		if (useWaterRooster) {
			rooster.strafe = strafe;
		}

		prevStrafe = strafe;
	}

	void ApplyRotationFromStrafeDelta (float trickRollAngle) {
		float derivative = 0;
		if (Time.deltaTime > 0) {
			derivative = (strafe - prevStrafe) / Time.deltaTime;
		}

		// The target is strafe speed times rollAngleScaler, clamped, e.g. a 0.1 move in 0.02 s
		// gives speed 5, so 5 degrees with scaler 1.
		float targetRollAngle = derivative * rollAngleScaler;
		targetRollAngle = Mathf.Max (-maxRollAngle, Mathf.Min(maxRollAngle, targetRollAngle));

		// The step fraction grows with speed: 11 × 0.02 × (1 + 5) = 1.32, which steps past the
		// target; only the clamp below bounds it.
		rollAngle += (targetRollAngle - rollAngle) * rollAngleSpeed * Time.deltaTime * (1 + Mathf.Abs(derivative) * rollAngleSpeed_strafeScaler);
		rollAngle = Mathf.Max(-maxRollAngle, Mathf.Min(maxRollAngle, rollAngle));

		transform.localRotation = Quaternion.AngleAxis(rollAngle + trickRollAngle, Vector3.forward);
	}

	void ApplyDynamicHeight() {
		Vector3 localPosition = transform.localPosition;

		switch (vehiclemode) {
		default:
		case VEHICLEMODE.normal:
			// Blends minHeight to maxHeight by the hover object's local y, e.g. 0.2 and 0.4 with y
			// 0.5 give 0.3; the equal 0.23 defaults stay at 0.23.
			localPosition.y = minHeight + hoverPhysics.localPosition.y * (maxHeight - minHeight);
			break;
		case VEHICLEMODE.water:
			localPosition.y = 0.32f;
			break;
		case VEHICLEMODE.air:
			localPosition.y = 0f;
			break;
		}

		localPosition.x = strafe;

		transform.localPosition = localPosition;
	}

	#region Structs
	/// <summary>
	/// Settings delivered with SetVehicle for heights, rooster use and offset, and the parent's
	/// tilting.
	/// </summary>
	public struct VehicleParams {
		public float minHeight;
		public float maxHeight;
		public bool useRooster;
		public float waterRoosterZOffset;
		// smooth tilting
		public bool smoothTilting;
		public float tiltingSpeed;
		public float maxTiltingOffset;
	}
	#endregion
}
