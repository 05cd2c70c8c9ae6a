/// <summary>
/// An AttachToHighway that moves only when its owner calls Update_Manual.
/// </summary>
public class AttachToHighway_ManualUpdate : AttachToHighway {
	protected override void Update() {
	}

	public void Update_Manual() {
		Follow(true);
	}
}
