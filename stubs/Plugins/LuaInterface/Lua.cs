// Stand-in for the LuaInterface plug-in's Lua state: a thin layer over MoonSharp where every Lua number reaches C# as a boxed double.
using System;
using System.Globalization;
using System.Reflection;
using MoonSharp.Interpreter;

namespace LuaInterface
{
	public class Lua : IDisposable
	{
		// MoonSharp would pick its engine script loader on seeing an assembly named UnityEngine; files are plain here.
		static Lua() { Script.DefaultOptions.ScriptLoader = new MoonSharp.Interpreter.Loaders.FileSystemScriptLoader(); }

		readonly Script script = new Script(CoreModules.Preset_Complete);

		// Globals by name; "a.b.c" walks nested tables.
		public object this[string fullPath]
		{
			get { return ToClr(Lookup(fullPath)); }
			set { Store(fullPath, ToLua(value)); }
		}

		public object[] DoString(string chunk)
		{
			return DoString(chunk, "chunk");
		}

		public object[] DoString(string chunk, string chunkName)
		{
			return Run(() => script.DoString(chunk, null, chunkName));
		}

		public LuaFunction GetFunction(string fullPath)
		{
			DynValue v = Lookup(fullPath);
			return v.Type == DataType.Function || v.Type == DataType.ClrFunction ? new LuaFunction(this, v) : null;
		}

		public void NewTable(string fullPath)
		{
			Store(fullPath, DynValue.NewTable(script));
		}

		public LuaTable NewTable()
		{
			return new LuaTable(this, new Table(script));
		}

		// Exposes a C# method as a Lua function: arguments are converted to the parameter types, missing ones are null/default.
		public void RegisterFunction(string fullPath, object target, MethodBase function)
		{
			ParameterInfo[] ps = function.GetParameters();
			Store(fullPath, DynValue.NewCallback((ctx, args) =>
			{
				object[] a = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					a[i] = Coerce(ToClr(args.RawGet(i, true) ?? DynValue.Nil), ps[i].ParameterType, fullPath);
				}
				try
				{
					return ToLua(function.Invoke(target, a));
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException is InterpreterException ? e.InnerException : new ScriptRuntimeException(e.InnerException);
				}
			}, fullPath));
		}

		// A managed interpreter holds no native state: nothing to release.
		public void Dispose()
		{
		}

		/// <summary>
		/// Close only calls the empty Dispose here, so nothing is freed, whereas LuaInterface's
		/// Close shuts down its native Lua state.
		/// </summary>
		public void Close()
		{
			Dispose();
		}

		internal object[] Call(DynValue fn, object[] args)
		{
			return Run(() => script.Call(fn, Array.ConvertAll(args ?? new object[0], ToLua)));
		}

		object[] Run(Func<DynValue> f)
		{
			DynValue r;
			try
			{
				r = f();
			}
			catch (InterpreterException e)
			{
				throw new LuaException(e.DecoratedMessage ?? e.Message, e);
			}
			DynValue[] vals = r.Type == DataType.Tuple ? r.Tuple : r.Type == DataType.Void ? new DynValue[0] : new DynValue[] { r };
			return vals.Length == 0 ? null : Array.ConvertAll(vals, ToClr);
		}

		DynValue Lookup(string path)
		{
			DynValue v = DynValue.NewTable(script.Globals);
			foreach (string part in path.Split('.'))
			{
				if (v.Type != DataType.Table)
				{
					return DynValue.Nil;
				}
				v = v.Table.Get(part);
			}
			return v;
		}

		void Store(string path, DynValue value)
		{
			int dot = path.LastIndexOf('.');
			Table t = dot < 0 ? script.Globals : Lookup(path.Substring(0, dot)).Table;
			if (t == null)
			{
				throw new LuaException("no table at " + path.Substring(0, dot), null);
			}
			t.Set(path.Substring(dot + 1), value);
		}

		static object Coerce(object v, Type t, string fn)
		{
			if (v == null)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t.IsInstanceOfType(v))
			{
				return v;
			}
			if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t) && !t.IsEnum)
			{
				return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			}
			throw new ScriptRuntimeException("bad argument to " + fn + ": " + t.Name + " expected, got " + v.GetType().Name);
		}

		internal object ToClr(DynValue v)
		{
			switch (v.Type)
			{
				case DataType.Boolean: return v.Boolean;
				case DataType.Number: return v.Number;
				case DataType.String: return v.String;
				case DataType.Table: return new LuaTable(this, v.Table);
				case DataType.Function:
				case DataType.ClrFunction: return new LuaFunction(this, v);
				case DataType.UserData: return v.UserData.Object;
				case DataType.Tuple: return v.Tuple.Length > 0 ? ToClr(v.Tuple[0]) : null;
				default: return null;
			}
		}

		internal DynValue ToLua(object o)
		{
			if (o == null) return DynValue.Nil;
			if (o is DynValue) return (DynValue)o;
			if (o is LuaTable) return DynValue.NewTable(((LuaTable)o).table);
			if (o is LuaFunction) return ((LuaFunction)o).fn;
			if (o is string) return DynValue.NewString((string)o);
			if (o is bool) return DynValue.NewBoolean((bool)o);
			TypeCode c = o is IConvertible ? ((IConvertible)o).GetTypeCode() : TypeCode.Object;
			if (c >= TypeCode.SByte && c <= TypeCode.Decimal) return DynValue.NewNumber(Convert.ToDouble(o, CultureInfo.InvariantCulture));
			if (!(o is Delegate)) UserData.RegisterType(o.GetType());
			return DynValue.FromObject(script, o);
		}
	}
}
