using UnityEngine;

/// <summary>
/// This just positions a guitext correctly on screen since they ignore parenting.
/// otherwise just add coach component to the guitext and have it position itself as a
/// child of this
/// 
/// used in conjunction with the guitextcoach which tries to make node objects the parent of
/// their guitext in the editor
/// </summary>
public class GUITextPositioner : MonoBehaviour
{
	/// <summary>
	/// Same projection as GUITextCoach but without any scaling or width formatting.
	/// </summary>
	GUIText guitext;
	Camera renderCamera;
	/// <summary>
	/// Starts at zero, so an anchor sitting exactly at the origin is never positioned.
	/// </summary>
	Vector3 prevPos;
	
	// Use this for initialization
	void Start()
	{
		if( guitext == null )
			guitext = gameObject.GetComponentInChildren<GUIText>();
		
		if( renderCamera == null )
		{
			for( int i=0;i<Camera.allCameras.Length;i++ )
			{
				if(Camera.allCameras[i].tag == "NavBarCam" )
					renderCamera = Camera.allCameras[i];
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		if( guitext != null && renderCamera != null )
		{
			// check if we have moved, if so re-position
			if( this.transform.position != prevPos )
			{
				prevPos = this.transform.position;
				
				Vector3 screenPos = renderCamera.WorldToScreenPoint(this.transform.position);
				screenPos.x /= Screen.width;
				screenPos.y /= Screen.height;
				
				guitext.gameObject.transform.position = screenPos;
			}
		}
	}
}
