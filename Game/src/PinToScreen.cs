/*
 * Every frame, moves this object to a chosen edge, corner or center of the given camera's view by
 * turning that pixel into a world point, while keeping the object's own local z.
 */
using UnityEngine;

public class PinToScreen : MonoBehaviour {
	
	public Camera camera;

	public enum PinMode
	{
		LeftTop, LeftMiddle, LeftBottom,
		RightTop, RightMiddle, RightBottom,
		CenterTop, CenterMiddle, CenterBottom
	}

	public PinMode pinMode = PinMode.LeftMiddle;
	
	void Update () 
	{
		// Local z is saved because the converted point's z is replaced with it.
		float localZ = this.transform.localPosition.z;
		
		Vector3 newScreenPos = new Vector3();
		// pixelWidth and pixelHeight are ints, so halves round down: a 1081-pixel height puts the
		// middle at 540.
		switch (this.pinMode)
		{
		case PinMode.LeftTop:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(0,camera.pixelHeight,0));
			break;
		case PinMode.LeftMiddle:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(0,camera.pixelHeight/2,0));
			break;
		case PinMode.LeftBottom:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(0,0,0));
			break;
		case PinMode.RightTop:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth,camera.pixelHeight,0));
			break;
		case PinMode.RightMiddle:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth,camera.pixelHeight/2,0));
			break;
		case PinMode.RightBottom:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth,0,0));
			break;
		case PinMode.CenterTop:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth/2,camera.pixelHeight,0));
			break;
		case PinMode.CenterMiddle:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth/2,camera.pixelHeight/2,0));
			break;
		case PinMode.CenterBottom:
			newScreenPos = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth/2,0,0));
			break;
		}
		// The converted point is written into localPosition, with only z kept from the previous
		// local position.
		newScreenPos.z = localZ;
		this.transform.localPosition = newScreenPos;
		
	}
}
