/*
 * Poses two arm transforms each frame by blending from their starting local pose toward left- or
 * right-lane target transforms, driven by the surfer's strafeCosmetic. Nothing moves until the
 * GameplayStart_LateOne message arrives, and the first Update after it records the starting pose.
 * ArmPrototypeReady may come before or after that message. The prototype is always stored, but its
 * mesh, material and shadow settings are copied onto both arm renderers only once gameplay has
 * started; the late-one handler replays any prototype stored earlier.
 */
using UnityEngine;

public class ArmMover : MonoBehaviour
{
	public Surfer surfer;

	public Transform RightLane_LeftArm;
	public Transform RightLane_RightArm;
	public Transform LeftLane_LeftArm;
	public Transform LeftLane_RightArm;

	public Transform LeftArm;
	public Transform RightArm;

	public Transform RightLane_LeftArm_Mouse;
	public Transform LeftLane_RightArm_Mouse;

	public Material normalMaterial;
	public Material twoToneMaterial;

	public MeshRenderer leftRenderer;
	public MeshRenderer rightRenderer;

	public Material normalMaterial_RightArm;

	private Vector3 CenterLane_LeftArm_pos;
	private Quaternion CenterLane_LeftArm_rot;

	private Vector3 CenterLane_RightArm_pos;
	private Quaternion CenterLane_RightArm_rot;

	private Vector3 prevPosLeft;
	private Quaternion prevRotLeft;

	private Vector3 prevPosRight;
	private Quaternion prevRotRight;

	private GameObject proto;

	private bool inited = false;

	private bool gameStarted = false;

	private void OnEnable()
	{
		Messenger.AddListener( "GameplayStart_LateOne", OnGameplayStart_LateOne );
		Messenger<GameObject>.AddListener( "ArmPrototypeReady", OnArmPrototypeReady );
	}

	private void OnDisable()
	{
		Messenger.RemoveListener( "GameplayStart_LateOne", OnGameplayStart_LateOne );
		Messenger<GameObject>.RemoveListener( "ArmPrototypeReady", OnArmPrototypeReady );
	}

	void OnArmPrototypeReady( GameObject protoType )
	{
		proto = protoType;

		// Make our arms use the same form of protocopter as the hud one
		if ( gameStarted )
		{
			var meshFilter = proto.GetComponent<MeshFilter>();
			// The mesh is copied only when it has vertices, so an empty prototype mesh leaves the
			// arms' existing geometry in place.
			if ( meshFilter != null && meshFilter.mesh != null && meshFilter.mesh.vertexCount > 0 )
			{
				SetMesh( meshFilter.mesh );
			}

			leftRenderer.material = proto.renderer.sharedMaterial;
			rightRenderer.material = proto.renderer.sharedMaterial;

			leftRenderer.castShadows = proto.renderer.castShadows;
			leftRenderer.receiveShadows = proto.renderer.receiveShadows;

			rightRenderer.castShadows = proto.renderer.castShadows;
			rightRenderer.receiveShadows = proto.renderer.receiveShadows;

			// Overwriting these fields makes the later Init apply the prototype material as well,
			// instead of reverting the renderers to the inspector materials.
			normalMaterial = proto.renderer.sharedMaterial;
			normalMaterial_RightArm = proto.renderer.sharedMaterial;
		}
	}

	void SetMesh( Mesh mesh )
	{
		leftRenderer.gameObject.GetComponent<MeshFilter>().mesh = mesh;
		rightRenderer.gameObject.GetComponent<MeshFilter>().mesh = mesh;
	}

	void Init()
	{
		// Captured once, on the first Update after gameplay start, as the neutral pose that every
		// later blend starts from.
		CenterLane_LeftArm_pos = LeftArm.localPosition;
		CenterLane_LeftArm_rot = LeftArm.localRotation;

		CenterLane_RightArm_pos = RightArm.localPosition;
		CenterLane_RightArm_rot = RightArm.localRotation;

		prevPosLeft = CenterLane_LeftArm_pos;
		prevRotLeft = CenterLane_LeftArm_rot;

		prevPosRight = CenterLane_RightArm_pos;
		prevRotRight = CenterLane_RightArm_rot;

		leftRenderer.material = normalMaterial;
		rightRenderer.material = normalMaterial_RightArm;

		inited = true;
	}

	void OnGameplayStart_LateOne()
	{
		gameStarted = true;
		if ( proto != null )
		{
			OnArmPrototypeReady( proto );
		}
	}

	void Update()
	{
		if ( !gameStarted )
		{
			return;
		}

		if ( !inited )
		{
			Init();
		}

		Vector3 posL, posR;
		Quaternion rotL, rotR;

		bool mouse = Game.Instance.GetIsMouseControl();

		if ( surfer.strafeCosmetic > 0 )
		{
			// The strafe value is divided by 3 and scaled by 0.4, so 3 moves the arms 40% of the
			// way to the lane targets and 1.5 moves them 20%. Vector3.Lerp and Quaternion.Lerp
			// clamp t to [0,1].
			float result = ( surfer.strafeCosmetic ) / 3f;

			result *= 0.4f;

			// Strafing right blends the left arm toward RightLane_LeftArm_Mouse and the right arm
			// toward RightLane_RightArm.
			posL = Vector3.Lerp( CenterLane_LeftArm_pos, RightLane_LeftArm_Mouse.localPosition, ( result ) );
			rotL = Quaternion.Lerp( CenterLane_LeftArm_rot, RightLane_LeftArm_Mouse.localRotation, ( result ) );

			posR = Vector3.Lerp( CenterLane_RightArm_pos, RightLane_RightArm.localPosition, ( result ) );
			rotR = Quaternion.Lerp( CenterLane_RightArm_rot, RightLane_RightArm.localRotation, ( result ) );
		}
		else
		{
			// Zero or negative strafe lands here with the sign flipped, so the blend factor is
			// again non-negative. At zero, both arms sit at the neutral pose.
			float result = ( -surfer.strafeCosmetic ) / 3f;

			result *= 0.4f;

			posL = Vector3.Lerp( CenterLane_LeftArm_pos, LeftLane_LeftArm.localPosition, ( result ) );
			rotL = Quaternion.Lerp( CenterLane_LeftArm_rot, LeftLane_LeftArm.localRotation, ( result ) );

			posR = Vector3.Lerp( CenterLane_RightArm_pos, LeftLane_RightArm_Mouse.localPosition, ( result ) );
			rotR = Quaternion.Lerp( CenterLane_RightArm_rot, LeftLane_RightArm_Mouse.localRotation, ( result ) );
		}

		// Poses are set absolutely from the neutral pose every frame, so no drift builds up across
		// frames.
		LeftArm.localPosition = posL;
		LeftArm.localRotation = rotL;

		RightArm.localPosition = posR;
		RightArm.localRotation = rotR;
	}
}
