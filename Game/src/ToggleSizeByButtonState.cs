/*
 * On hover, sets the local scale to hoverSize, and afterwards restores the scale that was saved in
 * Start.
 */
using UnityEngine;

public class ToggleSizeByButtonState : MonoBehaviour
{
	public Vector3 hoverSize;
	
	private Vector3 normalSize;

	// Use this for initialization
	void Start()
	{
		normalSize = transform.localScale;		
	}
	
	public void OnHoverChanged( bool isHovered )
	{
		if (isHovered)
		{
			transform.localScale = hoverSize;
		}
		else
		{
			transform.localScale = normalSize;
		}
	}
}
