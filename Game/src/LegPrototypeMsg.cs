/// <summary>
/// Name of the message that hands a leg prototype to LegMover, like "ArmPrototypeReady" and "BodyPrototypeReady".
/// </summary>
public static class LegPrototypeMsg
{
	public const string LegPrototypeReady = "LegPrototypeReady";
}
