using UnityEngine;

[AddComponentMenu("LansaNix/Utils/View Sizer")]
public class LansaNixView_Sizer : MonoBehaviour {
	
	void Start()
	{	
		OnResolutionChanged();
	}
	
	void OnEnable() {
	}
	
	void OnDisable() {
	}
	
	/// <summary>
	/// corner0 is top-left and corner1 bottom-right. With corners at screen y 500 and 100 on a 768
	/// screen, the rect gets y 268 and height 400.
	/// </summary>
	public Rect BoundsToScreenRect(Bounds bounds)
	{
		// Get the extents my size
		Vector3 corner0 = Camera.main.WorldToScreenPoint(new Vector3(bounds.min.x, bounds.max.y, 0));
		Vector3 corner1 = Camera.main.WorldToScreenPoint(new Vector3(bounds.max.x, bounds.min.y, 0));
		
		// Turn into a rect, flipping the y axis to Solrovio-style
		return new Rect(corner0.x, Screen.height - corner0.y, corner1.x - corner0.x, corner0.y - corner1.y);
	}

	void OnResolutionChanged() {

		// Needs a Renderer on this object and a Camera.main.
		Rect rect = BoundsToScreenRect(renderer.bounds);

		// Determined manually, no camera resolution can cause
		// UICanvas to exceed this...
		const int maxSize = 1447;

		// Clamp at a reasonable max size
		int width = (int)rect.width;
		int height = (int)rect.height;

		// Keep aspect ratio
		float ratio = (float)height / (float)width;
		// For example, 2000x1000 becomes 1447x723, because 723.5 is truncated.
		if (width > maxSize)
		{
			width = maxSize;
			height = (int)(ratio * width);
		}

		// Resize the view
		LansaNixView solrovio = gameObject.GetComponent<LansaNixView>();
		solrovio.Resize(width, height);
	}
}
