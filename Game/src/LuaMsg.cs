/// <summary>
/// Names of Lua script error messages sent through Messenger.
/// </summary>
public static class LuaMsg
{
	public const string LuaModError = "LuaModError";
	public const string LuaSkinError = "LuaSkinError";
}
