/*
 * Shows a sprite that faces a look-at target and shrinks as the current trick's timer runs out. It
 * is hidden by zero scale whenever no timed trick is active.
 */
using UnityEngine;

public class SurferTrick_TimeLeftIndicator : MonoBehaviour {
	public Transform sprite;
	public Transform lookat;
	public SurferTricks surferTricks;
	public Material[] trickInicatorMaterials;


	private MeshRenderer childMeshRenderer;
	void Start ()
	{
		sprite.localScale = Vector3.zero;
		childMeshRenderer = sprite.gameObject.GetComponent<MeshRenderer>();
		SetMaterialRenderQueue srq = sprite.gameObject.GetComponent<SetMaterialRenderQueue>();
		if(srq != null){
			for(int i =0; i< trickInicatorMaterials.Length; i++)
			{
				trickInicatorMaterials[i].renderQueue = srq.renderQueue;
			}
			
		}
	}
	
	void OnDisable()
	{
		if(sprite != null)
		{
			sprite.localScale = Vector3.zero;
		}
	}
	bool bVisible;
	void LateUpdate ()
	{
		transform.LookAt(lookat);
		if(surferTricks.trickID > 0 && surferTricks.trickDuration > 0)
		{
			if(bVisible ==false)
			{
				// The material is chosen once per trick: trickID 1 uses element 0, so the array
				// needs one material per trick id.
				childMeshRenderer.sharedMaterial = trickInicatorMaterials[surferTricks.trickID -1];
				bVisible = true;
			}
			transform.LookAt(lookat);
			// Higher ids start larger; for example, id 2 at half its duration gives 0.3*2*0.5 +
			// 0.2 = 0.5.
			float s = 0.3f * surferTricks.trickID * (1.0f - (surferTricks.trickTimer/surferTricks.trickDuration));
			s+=0.2f;
			if(s != float.NaN)
			{
				sprite.localScale = new Vector3(s,s,s);
			}else{
				Debug.LogError("Lame Workaround used.  scale was NaN");
			}
			
		}else{
			bVisible = false;
			sprite.localScale = Vector3.zero;
		}
	}
}
