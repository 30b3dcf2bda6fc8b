// Stand-in for the Unity engine: UnityEngine.Transform, the hierarchy of a GameObject with local
// position, rotation and scale; world values are composed from the parents.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		// ---- local values ----

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		// ---- world values ----

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// This multiplies the local scales component by component and ignores rotations. Unity
			// derives lossyScale from the world matrix, so the results differ when a child is
			// rotated under a parent with non-uniform scale.
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			for (Transform t = this; (object)t != null; t = t.m_Parent)
				position = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, position);
			return position;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if ((object)m_Parent != null) position = m_Parent.InverseTransformPoint(position);
			return DivideScale(Quaternion.Inverse(m_LocalRotation) * (position - m_LocalPosition), m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		static Vector3 DivideScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		// ---- moving ----

		public void Translate(Vector3 translation) { position += TransformDirection(translation); }

		public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
		public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			return m_Children[index];
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (IsNullLike(p)) p = null;
			if (ReferenceEquals(p, m_Parent) || m_Destroyed) return;
			if ((object)p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot set the parent of " + name + " to one of its own children.");
				return;
			}
			Vector3 worldPos = position, worldScale = lossyScale;
			Quaternion worldRot = rotation;
			SceneData scene = m_GameObject.RootObject.m_Scene;
			bool prefab = m_GameObject.RootObject.m_IsPrefab;
			Detach();
			if ((object)p != null) AttachTo(p);
			else
			{
				m_GameObject.m_IsPrefab = prefab;
				if (scene != null) SceneManager.AddRoot(m_GameObject, scene);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				m_LocalScale = (object)p == null ? worldScale : DivideScale(worldScale, p.lossyScale);
			}
			EngineLoop.Refresh(m_GameObject);
		}

		internal void AttachTo(Transform p)
		{
			m_Parent = p;
			p.m_Children.Add(this);
			m_GameObject.m_Scene = null;
			m_GameObject.m_IsPrefab = false;
		}

		// Takes this transform out of its parent's children or its scene's roots.
		internal void Detach()
		{
			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
				m_Parent = null;
			}
			else if (m_GameObject.m_Scene != null)
			{
				m_GameObject.m_Scene.roots.Remove(m_GameObject);
				m_GameObject.m_Scene = null;
			}
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.m_Parent)
				if (ReferenceEquals(t, parent)) return true;
			return false;
		}

		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.m_GameObject.name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string n) { return Find(n); }

		public IEnumerator GetEnumerator() { return new ChildEnumerator(this); }

		sealed class ChildEnumerator : IEnumerator
		{
			readonly Transform m_Outer;
			int m_Index = -1;
			public ChildEnumerator(Transform outer) { m_Outer = outer; }
			public object Current { get { return m_Outer.GetChild(m_Index); } }
			public bool MoveNext() { return ++m_Index < m_Outer.childCount; }
			public void Reset() { m_Index = -1; }
		}
	}
}
