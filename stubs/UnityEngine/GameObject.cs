// Stand-in for Unity's GameObject (UnityEngine): hierarchy node with components, activation, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool assetRoot;
		internal bool dontDestroyOnLoad;
		private bool active = true;
		private Transform ownTransform;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			// Every object gets a RectTransform here, where Unity gives a plain Transform unless
			// the object is a UI element.
			ownTransform = new RectTransform();
			ownTransform.Attach(this);
			components.Add(ownTransform);
			if (register) Engine.Register(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here; Unity rejects a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				for (Transform t = ownTransform; t != null; t = t.parentInternal)
					if (!t.gameObject.active) return false;
				return true;
			}
		}
		// An asset (a prefab the host made, or anything under it) never gets lifecycle calls.
		internal bool IsAsset { get { return ownTransform.root.gameObject.assetRoot; } }

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			active = value;
			Engine.RefreshHierarchy(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (destroyed) return null;
			if (typeof(Transform).IsAssignableFrom(componentType)) return ownTransform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		// As the stand-in's scenes are not written, a missing component of a concrete type is added on demand.
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			if (destroyed) return null;
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
				return AddComponent(type);
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components)
				if (!c.destroyed && c is T) list.Add((T)(object)c);
			foreach (Transform child in go.ownTransform.childrenInternal.ToArray())
				Collect(child.gameObject, includeInactive, list);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			// Messages go to every behaviour even when the object is inactive; Unity sends no
			// messages to inactive objects.
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (Engine.CallMessage(b, methodName, value)) received = true;
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Finds an active object in the loaded scene by name (or by path "A/B").
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go.destroyed || go.IsAsset || !go.activeInHierarchy) continue;
				Transform t = go.ownTransform;
				bool match = true;
				int i = parts.Length - 1;
				for (; i >= 0 && parts[i] != ""; i--)
				{
					if (t == null || t.gameObject.name != parts[i]) { match = false; break; }
					t = t.parentInternal;
				}
				if (match && fromRoot && t != null) match = false;
				if (match) return go;
			}
			return null;
		}
	}
}
