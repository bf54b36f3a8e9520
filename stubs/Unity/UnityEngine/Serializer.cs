// Stand-in for what Unity's serializer does for scripts: which fields it keeps (public or [SerializeField], not static or
// [NonSerialized], of a serializable type), Instantiate's deep clone with references remapped into the clone, and the
// blank placeholders that make up for the absent scenes and prefabs (DESIGN.md "Scenes and prefabs are not written").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStub;

namespace UnityEngine
{
	internal static class Serializer
	{
		/// <summary>
		/// Nested [Serializable] classes and placeholder chains stop at 5 levels here. Unity's
		/// serializer allows a depth of 10.
		/// </summary>
		const int MaxDepth = 5;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			if (!fieldCache.TryGetValue(type, out var found))
			{
				var list = new List<FieldInfo>();
				for (var k = type; k != null && k != typeof(object) && k != typeof(MonoBehaviour) && k != typeof(Behaviour)
					&& k != typeof(Component) && k != typeof(Object); k = k.BaseType)
					list.AddRange(k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType)));
				fieldCache[type] = found = list.ToArray();
			}
			return found;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Plain(t.GetElementType());
			if (IsList(t)) return Plain(t.GetGenericArguments()[0]);
			return Plain(t);
		}
		static bool Plain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Custom(t); }
		static bool Custom(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsArray
				&& t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
		}
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool IsNull(object v) { return v == null || v is Object o && o.m_destroyed; }

		// ---- placeholders ----

		// Unity never leaves serialized strings, arrays, lists or [Serializable] classes null; the reference fields that
		// the absent scene/prefab would have set get a blank lenient child (carrying the field's component type).
		internal static void Fill(Component c)
		{
			if (c is MonoBehaviour && !c.m_destroyed) Fill(c, c.gameObject, 0);
		}

		static void Fill(object target, GameObject owner, int nest)
		{
			foreach (var f in Fields(target.GetType()))
			{
				var t = f.FieldType;
				var v = f.GetValue(target);
				if (t == typeof(string)) { if (v == null) f.SetValue(target, ""); }
				else if (t.IsArray) { if (v == null) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0)); }
				else if (IsList(t)) { if (v == null) f.SetValue(target, Activator.CreateInstance(t)); }
				else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					// A null or destroyed GameObject or component field gets a blank child
					// placeholder, so game code finds an object instead of null. The child is
					// named by Engine.PrefabNames or after the field, less an obj_ or panel_
					// prefix. Unity leaves an unassigned reference null.
					if (IsNull(v)) { var p = Placeholder(f.Name, owner, t); if (p != null) f.SetValue(target, p); }
				}
				else if (Custom(t) && !t.IsValueType && nest < MaxDepth)
				{
					if (v == null) f.SetValue(target, v = Activator.CreateInstance(t, true));
					Fill(v, owner, nest + 1);
				}
			}
		}

		static Object Placeholder(string field, GameObject owner, Type t)
		{
			if (owner.phDepth >= MaxDepth || t.IsAbstract) return null;
			bool component = t != typeof(GameObject) && t != typeof(Transform);
			if (component)
				for (var p = owner.transform; p != null; p = p.parent)
					if (p.gameObject.comps.Any(c => c.GetType() == t)) return null;
			if (!Engine.PrefabNames.TryGetValue(field, out var name))
			{
				name = field;
				foreach (var prefix in new[] { "obj_", "panel_" })
					if (name.Length > prefix.Length && name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) name = name.Substring(prefix.Length);
			}
			var g = Blank(name, owner.transform);
			if (t == typeof(GameObject)) return g;
			if (t == typeof(Transform)) return g.transform;
			return g.AddComponent(t);
		}

		// a blank lenient child (placeholder, lenient lookup)
		internal static GameObject Blank(string name, Transform parent)
		{
			var g = new GameObject(name, parent.gameObject.asset) { lenient = true, phDepth = parent.gameObject.phDepth + 1 };
			g.transform.Attach(parent);
			return g;
		}

		// a blank asset of the asked type (missing art, prefab or data): not in the scene, lenient
		internal static Object Asset(Type t, string name)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var g = new GameObject(name, true) { lenient = true };
				return t == typeof(GameObject) ? g : g.GetComponent(t);
			}
			var o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component, Component)>();
			Engine.BeginScene();   // Awake and filling wait until the whole clone exists
			var root = CloneTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.rotation = rotation ?? src.transform.rotation;
			foreach (var (from, to) in pairs)
			{
				Copy(from, to, map);
				if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
			}
			Engine.EndScene();
			// a prefab placeholder's clone gets what the host's table gives that prefab (components, inspector values)
			if (src.lenient && Engine.PrefabSetup.TryGetValue(src.name, out var setup)) setup(root);
			return original is Component oc ? map[oc] : root;
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name) { m_active = s.m_active, tag = s.tag, lenient = s.lenient, phDepth = s.phDepth };
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localScale = s.transform.localScale;
			g.transform.rotation = s.transform.rotation;
			g.transform.eulerAngles = s.transform.eulerAngles;
			if (parent != null) g.transform.Attach(parent);
			foreach (var c in s.comps.ToArray())
			{
				if (c is Transform || c.m_destroyed) continue;
				var d = g.AddComponent(c.GetType());
				map[c] = d;
				pairs.Add((c, d));
			}
			foreach (var t in s.transform.children.ToArray()) CloneTree(t.gameObject, g.transform, map, pairs);
			return g;
		}

		static void Copy(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (v is Array a)
			{
				var et = t.GetElementType();
				var r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, map), i);
				return r;
			}
			if (IsList(t))
			{
				var et = t.GetGenericArguments()[0];
				var r = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) r.Add(CopyValue(x, et, map));
				return r;
			}
			if (Custom(t) && !t.IsValueType)
			{
				var r = Activator.CreateInstance(t, true);
				Copy(v, r, map);
				return r;
			}
			return v;
		}
	}
}
