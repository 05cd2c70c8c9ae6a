/// <summary>
/// Names of gameplay messages sent through Messenger.
/// </summary>
public static class GameMsg
{
	/// <summary>
	/// Each value spells its constant's own name; senders and listeners must share the exact
	/// string.
	/// </summary>
	public const string GameplayStart = "GameplayStart";
	/// <summary>
	/// A name distinct from GameplayStart, so it reaches only its own listeners.
	/// </summary>
	public const string GameplayStart_LateOne = "GameplayStart_LateOne";
	public const string GameplayEnd = "GameplayEnd";
	public const string PlayerLandedFromDistanceTime = "PlayerLandedFromDistanceTime";
	public const string PlayerCrashLanded = "PlayerCrashLanded";
	public const string TrickStarted = "TrickStarted";
	public const string TrickDone = "TrickDone";
}
