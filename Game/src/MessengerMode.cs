/// <summary>
/// How a broadcast treats a message nobody listens to: the default logs it, DONT_REQUIRE_LISTENER stays silent.
/// </summary>
public enum MessengerMode
{
	REQUIRE_LISTENER,
	DONT_REQUIRE_LISTENER
}
