/// <summary>
/// Names of highway messages sent through Messenger.
/// </summary>
public static class HighwayMsg
{
	public const string HighwayBuilt_ExtraEarlyLuaSkin = "HighwayBuilt_ExtraEarlyLuaSkin";
}
