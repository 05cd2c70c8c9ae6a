/// <summary>
/// An AttachToHighway for objects a mod places on the track, taking the track's rotation only when
/// inheritHighwayRotation is set.
/// </summary>
public class AttachToHighway_Custom : AttachToHighway {
	public bool inheritHighwayRotation = true;

	protected override void Update() {
		Follow(inheritHighwayRotation);
	}
}
