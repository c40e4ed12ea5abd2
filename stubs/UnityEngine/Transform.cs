// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy, local/world position, rotation, scale; Find creates missing children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentInternal;
		internal readonly List<Transform> childrenInternal = new List<Transform>();
		private Vector3 localPos = Vector3.zero;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Transform parent
		{
			get { return parentInternal; }
			set { SetParent(value, true); }
		}
		public Transform root
		{
			get { Transform t = this; while (t.parentInternal != null) t = t.parentInternal; return t; }
		}
		public int childCount { get { return childrenInternal.Count; } }
		public Transform GetChild(int index) { return childrenInternal[index]; }
		public IEnumerator GetEnumerator() { return childrenInternal.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || (p != null && p.IsChildOf(this))) return;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			bool wasAsset = gameObject.IsAsset;
			if (parentInternal != null) parentInternal.childrenInternal.Remove(this);
			parentInternal = p;
			if (p != null) p.childrenInternal.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.RefreshHierarchy(gameObject);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentInternal)
				if (t == p) return true;
			return false;
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return parentInternal == null ? localPos : parentInternal.TransformPoint(localPos); }
			set { localPos = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentInternal == null ? localRot : parentInternal.rotation * localRot; }
			set { localRot = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return parentInternal == null ? localScl : Vector3.Scale(parentInternal.lossyScale, localScl); }
		}
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentInternal == null ? v : parentInternal.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentInternal != null) p = parentInternal.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// Finds the child at path ("A/B"); the stand-in has no scene files, so missing children are created (plain, active).
		public Transform Find(string path)
		{
			// Unity's Find returns null when any name on the path is missing. Here each missing
			// part becomes a new child with zero local position, identity rotation and unit scale,
			// so the call never gives null.
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part == "") continue;
				Transform found = null;
				foreach (Transform c in t.childrenInternal)
					if (c.gameObject.name == part) { found = c; break; }
				if (found == null)
				{
					GameObject go = new GameObject(part);
					go.transform.SetParent(t, false);
					found = go.transform;
				}
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}

	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 sizeDelta { get; set; }
	}
}
