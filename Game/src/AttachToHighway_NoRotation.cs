/// <summary>
/// An AttachToHighway that sets only the position and leaves the rotation to its object.
/// </summary>
public class AttachToHighway_NoRotation : AttachToHighway {
	protected override void Update() {
		Follow(false);
	}
}
