// Stand-in for the game engine's Instantiate copying (UnityEngine runtime): copies an object tree and its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Vector3? pos, Quaternion? rot)
		{
			Engine.suspend++;
			try
			{
				var copy = CopyObjects(src, null, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
				copy.transform.position = pos ?? src.transform.position;
				copy.transform.rotation = rot ?? src.transform.rotation;
				return copy;
			}
			finally { Engine.suspend--; }
		}

		static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, selfActive = src.selfActive };
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.SetParentRaw(parent);
			g.transform.CopyLocal(src.transform);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = g.Attach(c.GetType(), false);
				if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
				map[c] = n;
			}
			foreach (var t in src.transform.children) CopyObjects(t.gameObject, g.transform, map);
			return g;
		}

		static FieldInfo[] FieldsOf(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
				list.AddRange(t.GetFields(Fields).Where(f => !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (IsEngine(t) || Serialized(f))));
			return fieldCache[type] = list.ToArray();
		}
		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }
		static bool Serialized(FieldInfo f) { return !f.IsInitOnly && f.IsPublic; }

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool engine = IsEngine(src.GetType());
			foreach (var f in FieldsOf(src.GetType()))
				if (TryCopy(f.GetValue(src), f.FieldType, map, engine, out var v)) f.SetValue(dst, v);
		}

		// a copy of a field value as the engine's serializer would make it; false when the value is not serialized
		static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, bool engine, out object result)
		{
			result = v;
			if (v == null || type.IsPrimitive || type.IsEnum || v is string) return true;
			if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
			if (type.IsValueType) return engine || IsEngine(type) || type.IsDefined(typeof(SerializableAttribute), false);
			if (v is Array a && a.Rank == 1)
			{
				var et = a.GetType().GetElementType();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) { if (!TryCopy(a.GetValue(i), et, map, engine, out var e)) return engine; na.SetValue(e, i); }
				result = na;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = type.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(type);
				foreach (var e in (IList)v) { if (!TryCopy(e, et, map, engine, out var c)) return engine; nl.Add(c); }
				result = nl;
				return true;
			}
			if (engine) return true;
			if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType || type.IsAbstract) return false;
			var copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, copy, map);
			result = copy;
			return true;
		}
	}
}
