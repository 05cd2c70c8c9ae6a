/// <summary>
/// Runs right after an AttachToHighway on the object or a parent has placed it on the track this
/// frame.
/// </summary>
public interface IAttachToHighwayPostUpdater {
	void Update_PostAttachToHighway(AttachToHighway highwayParent);
}
