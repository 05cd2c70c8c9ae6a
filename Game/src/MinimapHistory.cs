/*
 * Creates an ARGB texture as wide as the minimap and twice as tall, and shows it through this
 * object's renderer or else its GUITexture. Whenever HighwayBuilt_LateOne arrives while the
 * component is enabled, it clears the texture to transparent.
 */
using UnityEngine;

public class MinimapHistory : MonoBehaviour {

	public MinimapTexture minimap;

	private Texture2D texture;
	int width, height;
	int pixelsFromTop, pixelsFromSide;

	void OnEnable()
	{
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
	}
	
	void OnDisable()
	{
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
	}


	void Start () 
	{

		width = minimap.width;
		height = minimap.height * 2;

		// One of the two must be present, because SetPixel and Build write to the texture made
		// here.
		if (renderer)
		{
			texture = new Texture2D (width, height, TextureFormat.ARGB32, false);
			renderer.material.mainTexture = texture;
		}
		else if (GetComponent(typeof(GUITexture))) 
		{
			GUITexture guiTexture = GetComponent(typeof(GUITexture)) as GUITexture;
			guiTexture.pixelInset = new Rect(0 + pixelsFromSide, Screen.height - height / 2 - pixelsFromTop, width, height);
			texture = new Texture2D (width, height, TextureFormat.ARGB32, false);
			guiTexture.texture = texture;
		}
	}

	void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
	{
		Build(rings);
	}

	public void SetPixel (int x, int y, Color color)
	{
		
		texture.SetPixel(x, y, color);
		// Apply uploads the whole texture, so each single-pixel write costs a full upload.
		texture.Apply();
	}

	void Build(TrackServer.Node[] rings)
	{
		Color[] colors = new Color[width * height];
		for(int i=0;i<colors.Length;i++)
		{
			colors[i] = Color.clear;
		}
		texture.SetPixels(colors);
		texture.Apply();
		
		
	}
}
