// Part of the stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and the coroutine types.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public Component()
		{
			m_gameObject = GameObject.s_constructingFor;
		}

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject.transform; } }

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (value == m_enabled) return;
				m_enabled = value;
				if (!value && this is MonoBehaviour mb && mb.m_awoken && m_gameObject.activeInHierarchy)
					Player.CallMessage(mb, "OnDisable");
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && m_gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartCoroutine(this, routine);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}

	public class AsyncOperation : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal int m_wait;             // 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine
		internal int m_frame;            // frame from which it may resume
		internal double m_time;          // time from which it may resume (m_wait 1)
		internal Coroutine m_inner;      // m_wait 3

		internal Coroutine() { }
	}
}
