// Stand-in for the LuaInterface plug-in's LuaException: a Lua syntax or runtime error, carrying the Lua message.
using System;

namespace LuaInterface
{
	public class LuaException : Exception
	{
		public LuaException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
