/*
 * Before the attached camera renders, this sets two shared materials' shader, tint and render
 * queue, depending on whether this camera is the background one. Shaders are looked up once in
 * Start, so OnPreRender depends on Start having run first. Each camera running this writes over
 * the same materials just before its own render.
 */
using UnityEngine;

public class SetMaterialsPerCamera : MonoBehaviour
{
	public bool isBackgroundCamera = false;
	
	public Material buildingMat = null;
	public Material pedestalMat = null;
	
	private Shader alphaShader = null;
	private Shader buildingShader = null;
	private Shader alphaNoDepthTestShader = null;
	
	void Start()
	{
		alphaShader = Shader.Find("VertexColorUnlitTintedAlpha");
		buildingShader = Shader.Find("VertexColorUnlitTintedQuadruple");
		alphaNoDepthTestShader = Shader.Find("VertexColorUnlitTintedAlphaNoDepthRead");
	}
	
	void OnPreRender()
	{
		if(isBackgroundCamera)
		{
			buildingMat.shader = buildingShader;
			pedestalMat.shader = alphaNoDepthTestShader;
			buildingMat.SetColor("_Color", GlobalColors.HighwayColor);
			pedestalMat.SetColor("_Color", new Color32(0, 0, 0, 255));
			
			// In the background pass, the pedestal at 3000 draws before the building at 3001.
			buildingMat.renderQueue = 3001;
			pedestalMat.renderQueue = 3000;
		}
		else 
		{
			buildingMat.shader = alphaShader;
			pedestalMat.shader = alphaShader;
			
			// Above graphics level 0 both tints get alpha 0; otherwise they are opaque black.
			if(Game.Instance.graphicsLevel > 0)
			{
				buildingMat.SetColor("_Color", new Color32(0, 0, 0, 0));
				pedestalMat.SetColor("_Color", new Color32(0, 0, 0, 0));
			}
			else
			{
				buildingMat.SetColor("_Color", new Color32(0, 0, 0, 255));
				pedestalMat.SetColor("_Color", new Color32(0, 0, 0, 255));
			}
			
			buildingMat.renderQueue = 0;
			pedestalMat.renderQueue = 0;
		}
	}
}
