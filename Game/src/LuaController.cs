using UnityEngine;
using System;

using LuaInterface;

/// <summary>
/// Runs a skin's Lua in a fresh sandboxed state. What the script prints is kept in luaOutput; a
/// script that does not compile sets syntaxError, one that fails while running sets runtimeError,
/// and either error is also sent as "LuaSkinError".
/// </summary>
public class LuaController : MonoBehaviour
{
	public string luaOutput = string.Empty;
	public string syntaxError = null;
	public string runtimeError = null;

	private Lua lua;

	public void DoCode(string code)
	{
		luaOutput = string.Empty;
		syntaxError = null;
		runtimeError = null;

		lua = new Lua();
		LuaX.Sandboxify(lua);
		lua.RegisterFunction("print", this, this.GetType().GetMethod("printFromLua"));

		// Lua's own load compiles without running: it gives nil and the message on a syntax error.
		object[] chunk = lua.GetFunction("load").Call(code, "skin");
		if (chunk == null || !(chunk[0] is LuaFunction))
		{
			syntaxError = (chunk != null && chunk.Length > 1 ? chunk[1] as string : null) ?? "syntax error";
			Report(syntaxError);
			return;
		}
		try
		{
			((LuaFunction)chunk[0]).Call();
		}
		catch (Exception e)
		{
			runtimeError = e.Message;
			Report(runtimeError);
		}
	}

	public void printFromLua(object o)
	{
		luaOutput += (o is LuaTable ? LuaX.TableToString_Recursive((LuaTable)o) : Convert.ToString(o)) + "\n";
	}

	void Report(string error)
	{
		Debug.LogError("LuaSkin error: " + error);
		Messenger<string>.Broadcast(LuaMsg.LuaSkinError, error);
	}
}
