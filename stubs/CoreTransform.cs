// Stand-in for the Unity engine (not the real thing): Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
		[NonSerialized] Vector3 m_LocalPosition;
		[NonSerialized] Quaternion m_LocalRotation = Quaternion.identity;
		[NonSerialized] Vector3 m_LocalScale = Vector3.one;

		internal virtual void CopyFrom(Transform o)
		{
			m_LocalPosition = o.m_LocalPosition; m_LocalRotation = o.m_LocalRotation; m_LocalScale = o.m_LocalScale;
			if (o.m_Parent != null) { int i = o.m_Parent.m_Children.IndexOf(o); m_Parent = o.m_Parent; m_Parent.m_Children[i] = this; }
			foreach (Transform c in o.m_Children) { c.m_Parent = this; m_Children.Add(c); }
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int i) { return m_Children[i]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
		/// <summary>
		/// A root transform gives 0 here; Unity gives its index among the root objects of its
		/// scene.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			// Nothing stops a transform from becoming its own parent or the child of one of its
			// descendants, which would make the parent chain loop; Unity refuses such a parent.
			if (p == m_Parent) return;
			GameObject go = m_GameObject;
			bool wasLive = go.IsLive;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			SceneData oldScene = go.RootScene;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else { go.m_Scene = oldScene; go.m_IsPrefab = false; }
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool live = go.IsLive;
			if (!wasLive && live) PlayerLoop.Activate(go);
			else if (wasLive && !live) PlayerLoop.Deactivate(go);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		internal string Path() { return m_Parent == null ? name : m_Parent.Path() + "/" + name; }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; Moved(); } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; Moved(); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; Moved(); } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		// Moving a body or one of its colliders wakes the body, as in the engine (a sleeping body gets no Stay messages).
		void Moved()
		{
			Collider2D c = m_GameObject.GetComponent<Collider2D>();
			Rigidbody2D body = c != null ? c.attachedRigidbody : m_GameObject.GetComponent<Rigidbody2D>();
			if (body != null) body.m_RestTime = 0f;
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return InverseLocal((m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - m_LocalPosition); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformVector(Vector3 v) { return InverseLocal(m_Parent == null ? v : m_Parent.InverseTransformVector(v)); }

		// Undoes the local rotation and scale level by level, as the engine does: a zero scale axis gives 0 on that axis alone.
		Vector3 InverseLocal(Vector3 v)
		{
			v = Quaternion.Inverse(m_LocalRotation) * v;
			return new Vector3(Undo(v.x, m_LocalScale.x), Undo(v.y, m_LocalScale.y), Undo(v.z, m_LocalScale.z));
		}
		static float Undo(float a, float scale) { return scale == 0 ? 0 : a / scale; }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
	}

	public class RectTransform : Transform
	{
		[NonSerialized] Vector2 m_SizeDelta = new Vector2(100, 100);
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			if (o is RectTransform r) m_SizeDelta = r.m_SizeDelta;
		}
		// The rectangle it covers on the screen, in pixels: its position, centred, with sizeDelta times its scale.
		internal Rect ScreenRect
		{
			get
			{
				Vector3 p = position, s = lossyScale;
				float w = m_SizeDelta.x * Math.Abs(s.x), h = m_SizeDelta.y * Math.Abs(s.y);
				return new Rect(p.x - w / 2, p.y - h / 2, w, h);
			}
		}
	}
}
