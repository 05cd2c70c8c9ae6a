// Stand-in for the game engine's Transform (UnityEngine API): position, rotation and scale in a parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform par;
		Vector3 lpos, lscale = Vector3.one;
		Quaternion lrot = Quaternion.identity;

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }

		public Vector3 position
		{
			get { return par == null ? lpos : par.TransformPoint(lpos); }
			set { lpos = par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return par == null ? lrot : par.rotation * lrot; }
			set { lrot = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This multiplies each level's local scale and ignores rotations, while the engine derives
		/// lossyScale from the world matrix, so the two differ under a rotated parent with
		/// non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return par == null ? lscale : Vector3.Scale(par.lossyScale, lscale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix { get { var m = Matrix4x4.TRS(lpos, lrot, lscale); return par == null ? m : par.localToWorldMatrix * m; } }

		public Vector3 TransformPoint(Vector3 p) { return TransformVector(p) + position; }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		internal Vector3 TransformVector(Vector3 v)
		{
			for (var t = this; t != null; t = t.par) v = t.lrot * Vector3.Scale(t.lscale, v);
			return v;
		}
		internal Vector3 InverseTransformPoint(Vector3 p) { return InverseTransformVector(p - position); }
		internal Vector3 InverseTransformVector(Vector3 v)
		{
			if (par != null) v = par.InverseTransformVector(v);
			v = Quaternion.Inverse(lrot) * v;
			return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) lrot = lrot * q;
			else rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return par; } set { SetParent(value, true); } }
		internal void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == par) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool before = go.activeInHierarchy;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				lscale = par == null ? scale : new Vector3(Div(scale.x, par.lossyScale.x), Div(scale.y, par.lossyScale.y), Div(scale.z, par.lossyScale.z));
			}
			if (before != go.activeInHierarchy) Engine.ActiveChanged(go, !before);
		}
		internal void SetParentRaw(Transform p)
		{
			par?.children.Remove(this);
			par = p;
			p?.children.Add(this);
		}
		internal Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }

		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, while the
		/// engine throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal void CopyLocal(Transform from) { lpos = from.lpos; lrot = from.lrot; lscale = from.lscale; }
	}

	public enum Space { World = 0, Self = 1 }
}
