// Part of the stand-in for the Unity engine: Transform and RectTransform (hierarchy, local and world position, rotation, scale).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		protected Transform() { }

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 position
		{
			get { return m_parent == null ? Origin() : m_parent.PointToWorld(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.PointFromWorld(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Transform parent
		{
			get { return m_parent; }
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis.x, axis.y, axis.z);
		}

		public void SetAsLastSibling()
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
				m_parent.m_children.Add(this);
			}
			else Player.MoveRoot(gameObject, true);
		}

		public void SetAsFirstSibling()
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
				m_parent.m_children.Insert(0, this);
			}
			else Player.MoveRoot(gameObject, false);
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			bool wasInScene = go.inScene;
			Vector3 wPos = position;
			Quaternion wRot = rotation;
			Vector3 wScale = LossyScale();

			if (m_parent != null) m_parent.m_children.Remove(this);
			else if (wasInScene) Player.RemoveRoot(go);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			else
			{
				go.m_template = false;
				Player.AddRoot(go);
			}

			if (worldPositionStays)
			{
				position = wPos;
				rotation = wRot;
				Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.LossyScale();
				m_localScale = new Vector3(Div(wScale.x, ps.x), Div(wScale.y, ps.y), Div(wScale.z, ps.z));
			}

			bool isActive = go.activeInHierarchy;
			if (isActive != wasActive) Player.ActivationChanged(go, isActive);
		}

		// ---- world transform helpers (TRS through the parents)

		internal Vector3 PointToWorld(Vector3 p)
		{
			Vector3 q = Origin() + m_localRotation * (new Vector3(m_localScale.x * p.x, m_localScale.y * p.y, m_localScale.z * p.z));
			return m_parent == null ? q : m_parent.PointToWorld(q);
		}

		internal Vector3 PointFromWorld(Vector3 w)
		{
			Vector3 q = m_parent == null ? w : m_parent.PointFromWorld(w);
			q = Quaternion.Inverse(m_localRotation) * (q - Origin());
			return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
		}

		// a root Canvas sits at the screen's centre whatever its localPosition, as Unity drives it
		Vector3 Origin()
		{
			return m_parent == null && GetComponent<Canvas>() != null ? new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f) : m_localPosition;
		}

		internal Vector3 LossyScale()
		{
			Vector3 s = m_localScale;
			if (m_parent == null) return s;
			Vector3 ps = m_parent.LossyScale();
			return new Vector3(s.x * ps.x, s.y * ps.y, s.z * ps.z);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		RectTransform() { }

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set { m_pivot = value; }
		}
	}
}
