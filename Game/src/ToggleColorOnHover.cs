/*
 * On hover, sets the material colour and optionally the layer, then restores the values saved in
 * Start when the hover ends.
 */
using UnityEngine;

public class ToggleColorOnHover : MonoBehaviour
{
	public Color hover;
	public int hoverRenderLayer = -1;
	
	private Color normal;
	private int normalRenderLayer;

	// Use this for initialization
	void Start()
	{
		normal = renderer.material.color;
		normalRenderLayer = gameObject.layer;
	}
	
	public void OnHoverChanged( bool isHovered )
	{
		if (isHovered)
		{
			renderer.material.color = hover;

			// A negative value, such as the default -1, keeps the current layer.
			if (hoverRenderLayer >= 0)
			{
				gameObject.layer = hoverRenderLayer;
			}
		}
		else
		{
			renderer.material.color = normal;
			
			gameObject.layer = normalRenderLayer;
		}
	}
}
