// Stand-in for the engine's base Object: names, null once destroyed, Instantiate (cloning by reflection),
// Destroy at the end of the frame, DontDestroyOnLoad and finding live components. A component made with
// new rather than AddComponent has no object in the level and, as in the engine, counts as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate first maps each object of the source hierarchy to a blank copy, so copied
	/// references can point at copies, then registers them with the host.
	/// </summary>
	public class Object
	{
		internal string m_name;
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed || (o is Component && ((Component)o).m_gameObject == null); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : (object)a == (object)b;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		/// <summary>
		/// Equals compares references, so a destroyed object is not Equals(null) here, while the
		/// engine's Equals treats it as null, as its == does.
		/// </summary>
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		/// <summary>Copies a GameObject hierarchy (or the object itself when it is no part of one) into the level.</summary>
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject srcRoot = original as GameObject;
			if (srcRoot == null && original is Component) srcRoot = ((Component)original).gameObject;
			if (srcRoot == null) {
				Object copy = (Object)original.MemberwiseClone();
				copy.m_name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Collect(srcRoot, map);
			foreach (KeyValuePair<object, object> pair in map) CopyFields(pair.Key, pair.Value, map);
			GameObject root = (GameObject)map[srcRoot];
			root.m_name = srcRoot.m_name + "(Clone)";
			root.m_outside = false;
			root.m_transform.m_parent = null;
			foreach (object o in map.Values) {
				if (o is GameObject) {
					((GameObject)o).m_keep = false;
					Host.s_objects.Add((GameObject)o);
				} else {
					Component c = (Component)o;
					c.m_awoken = c.m_started = false;
					if (c is MonoBehaviour) Host.s_behaviours.Add((MonoBehaviour)c);
				}
			}
			if (place) {
				root.m_transform.position = position;
				root.m_transform.rotation = rotation;
			}
			Host.Wake(root);
			return (Object)map[original];
		}

		static void Collect(GameObject go, Dictionary<object, object> map)
		{
			// Copies skip constructors and take every field, private ones too, while the engine
			// copies only serialized fields.
			map[go] = RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
			foreach (Component c in go.m_components) map[c] = RuntimeHelpers.GetUninitializedObject(c.GetType());
			foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, map);
		}

		static Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			List<FieldInfo> fields;
			if (!s_fields.TryGetValue(src.GetType(), out fields)) {
				fields = s_fields[src.GetType()] = new List<FieldInfo>();
				for (Type t = src.GetType(); t != typeof(object); t = t.BaseType)
					fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}
			foreach (FieldInfo f in fields) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		/// <summary>Points references into the source hierarchy at the copies; lists and arrays become new copies.</summary>
		static object Remap(object v, Dictionary<object, object> map)
		{
			object mapped;
			if (v == null) return null;
			if (map.TryGetValue(v, out mapped)) return mapped;
			Array a = v as Array;
			if (a != null && a.Rank == 1) {
				Type et = a.GetType().GetElementType();
				if (et.IsValueType) return a.Clone();
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			Type vt = v.GetType();
			if (v is ArrayList || (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))) {
				IList n = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) n.Add(Remap(e, map));
				return n;
			}
			return v;
		}

		public static void Destroy(Object o) { if (o) Host.s_pendingDestroy.Add(o); }
		public static void DestroyObject(Object o) { Destroy(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject;
			if (go == null) go = ((Component)o).gameObject;
			go.m_transform.Root.m_gameObject.m_keep = true;
		}

		/// <summary>Components of the given type on active objects in the level; the array's runtime type is type[].</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			// Only components are searched, so a GameObject type finds nothing here, unlike the
			// engine.
			var found = new List<Object>();
			foreach (GameObject g in Host.s_objects)
				if (g.IsLive)
					foreach (Component c in g.m_components)
						if (type.IsInstanceOfType(c)) found.Add(c);
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			return all.Length > 0 ? (T)all[0] : null;
		}
	}
}
