using UnityEngine;

// added for Trance billboard prefabs

// swaps the target's shared shader to Diffuse while airborne and restores it on landing
public class ToggleShaderWithJumps : MonoBehaviour
{
	public GameObject target;
	Shader diffuse;

	Shader groundShader;
	void OnEnable ()
	{
		Messenger<float>.AddListener ("PlayerJumped", OnPlayerJumped);
		Messenger<int, float>.AddListener ("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.AddListener ("PlayerCrashLanded", OnPlayerCrashLanded);
	}

	void OnDisable ()
	{
		Messenger<float>.RemoveListener ("PlayerJumped", OnPlayerJumped);
		Messenger<int, float>.RemoveListener ("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.RemoveListener ("PlayerCrashLanded", OnPlayerCrashLanded);
	}

	void Start () {
		// Looked up in Start; a jump before Start would assign a null shader.
		diffuse = Shader.Find("Diffuse");
	}

	// x Once again, we use shared mats to speed things up; need shared shaders
	void OnPlayerJumped (float airTime)
	{
		Material targetMat = target.renderer.sharedMaterial;
		// Records the ground shader only on the first jump, so repeated jumps without a landing
		// don't save Diffuse as the ground shader.
		if (groundShader == null) {
			groundShader = targetMat.shader;
		}
		targetMat.shader = diffuse;
	}

	void OnPlayerLanded ()
	{
		Material targetMat = target.renderer.sharedMaterial;
		// A landing before any jump leaves the shader as it is.
		if (groundShader != null) {
			targetMat.shader = groundShader;
		}
	}

	void OnPlayerLandedFromDistance (int i, float d)
	{
		OnPlayerLanded ();
	}

	void OnPlayerCrashLanded ()
	{
		OnPlayerLanded ();
	}
}
