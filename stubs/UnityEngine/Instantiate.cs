// Stand-in for Unity's Instantiate (UnityEngine): clones a hierarchy with its components and serialized fields, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone;
			// No lifecycle until the copy is complete; then Awake/OnEnable as for a new object.
			Engine.deferDepth++;
			try
			{
				clone = CloneObjects(source, map, pairs);
				foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
				clone.name = source.name + "(Clone)";
			}
			finally
			{
				Engine.deferDepth--;
			}
			Engine.RefreshHierarchy(clone);
			return original is GameObject ? clone : map[original];
		}

		// Creates the GameObjects and components (no lifecycle yet: they are made as a detached asset, then released).
		private static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			go.tag = source.tag;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (st is RectTransform) ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
			foreach (Component c in source.components.ToArray())
			{
				if (c.destroyed || c is Transform) continue;
				Component copy = go.AddComponent(c.GetType());
				if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.childrenInternal.ToArray())
				if (!child.gameObject.destroyed) CloneObjects(child.gameObject, map, pairs).transform.SetParent(t, false);
			if (!source.activeSelf) go.SetActive(false);
			return go;
		}

		private static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		// Serialized fields: public or [SerializeField], not static, not [NonSerialized], not readonly.
		// The engine's own types (UnityEngine.*) keep all their instance state, as Unity's native components do.
		private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = f.GetValue(from);
					object copy;
					if (CloneValue(value, f.FieldType, map, depth, engine, out copy)) f.SetValue(to, copy);
				}
			}
		}

		private static bool CloneValue(object value, Type declared, Dictionary<Object, Object> map, int depth, bool engine, out object copy)
		{
			copy = value;
			// A null field stays null in the clone; Unity's serializer turns a null array, List or
			// [Serializable] class field into an empty or new one.
			if (value == null) return true;
			if (value is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)value, out mapped)) copy = mapped;
				return true;
			}
			Type type = value.GetType();
			// Delegates are copied by reference here, though Unity does not serialize them.
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is Delegate) return true;
			// Every struct is copied as is; Unity serializes a custom struct only if it is marked
			// [Serializable].
			if (type.IsValueType) return true;
			if (depth >= 10) return false;
			if (type.IsArray)
			{
				Array a = (Array)value;
				if (a.Rank != 1) return false;
				Array na = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object item;
					if (CloneValue(a.GetValue(i), type.GetElementType(), map, depth + 1, engine, out item)) na.SetValue(item, i);
				}
				copy = na;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList nl = (IList)Activator.CreateInstance(type);
				foreach (object o in list)
				{
					object item;
					CloneValue(o, type.GetGenericArguments()[0], map, depth + 1, engine, out item);
					nl.Add(item);
				}
				copy = nl;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) || (engine && IsEngineType(type)))
			{
				object nv = RuntimeHelpers.GetUninitializedObject(type);
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) ctor.Invoke(nv, null);
				CopyFields(value, nv, map, depth + 1);
				copy = nv;
				return true;
			}
			// Not serialized by Unity: the clone keeps what its constructor made, unless it is the engine's own state.
			return engine;
		}
	}
}
