// Stand-in for the LuaInterface plug-in's LuaFunction: a Lua function called from C#, results as object[] (null when none).
using MoonSharp.Interpreter;

namespace LuaInterface
{
	public class LuaFunction
	{
		readonly Lua lua;
		internal readonly DynValue fn;

		internal LuaFunction(Lua lua, DynValue fn)
		{
			this.lua = lua;
			this.fn = fn;
		}

		public object[] Call(params object[] args)
		{
			return lua.Call(fn, args);
		}
	}
}
