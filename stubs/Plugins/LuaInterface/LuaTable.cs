// Stand-in for the LuaInterface plug-in's LuaTable: a Lua table over MoonSharp, enumerated as DictionaryEntry.
using System.Collections;
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace LuaInterface
{
	public class LuaTable : IEnumerable
	{
		readonly Lua lua;
		internal readonly Table table;

		internal LuaTable(Lua lua, Table table)
		{
			this.lua = lua;
			this.table = table;
		}

		public object this[string field]
		{
			get { return lua.ToClr(table.Get(field)); }
			set { table.Set(field, lua.ToLua(value)); }
		}

		public object this[object field]
		{
			get { return lua.ToClr(table.Get(lua.ToLua(field))); }
			set { table.Set(lua.ToLua(field), lua.ToLua(value)); }
		}

		public ICollection Keys { get { return Entries().ConvertAll(e => e.Key); } }

		public ICollection Values { get { return Entries().ConvertAll(e => e.Value); } }

		/// <summary>
		/// Enumerates a snapshot list through a plain IEnumerator of DictionaryEntry items;
		/// LuaInterface hands back an IDictionaryEnumerator, so code that casts to that fails here.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return Entries().GetEnumerator();
		}

		// Nothing native to release.
		public void Dispose()
		{
		}

		List<DictionaryEntry> Entries()
		{
			List<DictionaryEntry> l = new List<DictionaryEntry>();
			foreach (TablePair p in table.Pairs)
			{
				if (!p.Value.IsNil())
				{
					l.Add(new DictionaryEntry(lua.ToClr(p.Key), lua.ToClr(p.Value)));
				}
			}
			return l;
		}
	}
}
