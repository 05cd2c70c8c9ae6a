// Stand-in for the game engine's Debug (UnityEngine API): log lines go to the console and to Engine.Log.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Engine.Write(LogType.Log, Str(message)); }
		public static void LogWarning(object message) { Engine.Write(LogType.Warning, Str(message)); }
		public static void LogError(object message) { Engine.Write(LogType.Error, Str(message)); }
		public static void LogException(Exception exception) { Engine.Write(LogType.Exception, exception.ToString()); }
		static string Str(object m) { return m == null ? "Null" : m.ToString(); }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
}
