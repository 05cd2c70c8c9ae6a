using UnityEngine;

/// <summary>
/// Skin and camera state for a ride: Reset() puts the defaults back before the skin's Lua sets its own.
/// </summary>
public static class SkinManager
{
	/// <summary>
	/// dynamic switches between first and third person, head_cam stays in first person, third stays in third.
	/// </summary>
	public enum CAMTYPE
	{
		dynamic,
		head_cam,
		third
	}

	/// <summary>
	/// The camera types by view: first person is the head cam.
	/// </summary>
	public static class eCameraType
	{
		public const CAMTYPE firstPerson = CAMTYPE.head_cam;
	}

	public static CAMTYPE camType;
	public static float fov;
	public static Vector3 firstPersonPos;
	public static Vector3 firstPersonRot;
	public static float firstStrafeFactor;
	public static Vector3 ThirdPersonNearPos;
	public static Vector3 ThirdPersonNearRot;
	public static float thirdPersonNearStrafeFactor;
	public static Vector3 ThirdPersonFarPos;
	public static Vector3 ThirdPersonFarRot;
	public static float thirdPersonFarStrafeFactor;
	public static float smoothBiasSpeed;
	public static bool useModForcedCamera;
	public static Vector3 modForcedPos;
	public static Vector3 modForcedRot;
	public static bool showSurfer;
	public static float[] laneDividerStrafes;
	public static float[] shoulderLineStrafes;
	public static float trackWidth;
	public static bool preferSteep;

	static SkinManager()
	{
		Reset();
	}

	public static void Reset()
	{
		camType = CAMTYPE.dynamic;
		fov = 70f;
		firstPersonPos = new Vector3(0f, 1.5f, -0.5f);
		firstPersonRot = new Vector3(10f, 0f, 0f);
		ThirdPersonNearPos = new Vector3(0f, 3.5f, -3.5f);
		ThirdPersonNearRot = new Vector3(25f, 0f, 0f);
		thirdPersonNearStrafeFactor = 0f;
		firstStrafeFactor = thirdPersonNearStrafeFactor;
		ThirdPersonFarPos = new Vector3(0f, 8f, -7f);
		ThirdPersonFarRot = new Vector3(33f, 0f, 0f);
		thirdPersonFarStrafeFactor = 0f;
		smoothBiasSpeed = 2f;
		useModForcedCamera = false;
		modForcedPos = Vector3.zero;
		modForcedRot = Vector3.zero;
		showSurfer = true;
		laneDividerStrafes = new float[] { -1f, 1f };
		shoulderLineStrafes = new float[] { -3f, 3f };
		trackWidth = 6f;
		preferSteep = false;
	}

	/// <summary>
	/// After the skin's Lua ran: its near camera also drives the first-person camera, so the first-person
	/// strafe follows the near camera's strafiness like its position and rotation do.
	/// </summary>
	public static void PostLuaCleanup()
	{
		firstStrafeFactor = thirdPersonNearStrafeFactor;
	}
}
