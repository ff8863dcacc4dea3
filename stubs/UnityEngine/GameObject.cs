// Part of the stand-in for the Unity engine: GameObject (components, active flags, AddComponent with Awake and [RequireComponent], Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_template;   // root of a prefab template or of a clone under construction: not in the scene
		internal bool m_keep;       // DontDestroyOnLoad

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool template)
		{
			m_name = name;
			m_template = template;
			m_transform = (Transform)CreateComponent(typeof(Transform));
			m_components.Add(m_transform);
			if (!template) Player.AddRoot(this);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_transform; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf) return false;
				Transform p = m_transform.m_parent;
				if (p == null) return !m_template;
				return p.gameObject.activeInHierarchy;
			}
		}

		// In the scene (not a prefab template), whether active or not.
		internal bool inScene
		{
			get
			{
				if (m_destroyed) return false;
				Transform p = m_transform.m_parent;
				if (p == null) return !m_template;
				return p.gameObject.inScene;
			}
		}

		public void SetActive(bool value)
		{
			if (value == m_activeSelf) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Player.ActivationChanged(this, after);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject root in Player.RootsSnapshot())
			{
				GameObject found = FindIn(root, name);
				if (found != null) return found;
			}
			return null;
		}

		static GameObject FindIn(GameObject go, string name)
		{
			if (go.m_destroyed || !go.m_activeSelf) return null;
			if (go.m_name == name) return go;
			foreach (Transform child in go.m_transform.m_children)
			{
				GameObject found = FindIn(child.gameObject, name);
				if (found != null) return found;
			}
			return null;
		}

		// ---- components

		[ThreadStatic] internal static GameObject s_constructingFor;

		internal Component CreateComponent(Type type)
		{
			GameObject saved = s_constructingFor;
			s_constructingFor = this;
			try
			{
				Component c = (Component)Activator.CreateInstance(type, true);
				c.m_gameObject = this;
				return c;
			}
			finally
			{
				s_constructingFor = saved;
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (req != null && req != componentType && GetComponent(req) == null)
						AddComponent(req);
				}
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
					ReplaceTransform((RectTransform)CreateComponent(typeof(RectTransform)));
				return m_transform;
			}
			Component c = CreateComponent(componentType);
			m_components.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy)
				Player.CallAwake(mb);
			return c;
		}

		internal void ReplaceTransform(Transform t)
		{
			Transform old = m_transform;
			t.m_localPosition = old.m_localPosition;
			t.m_localRotation = old.m_localRotation;
			t.m_localScale = old.m_localScale;
			t.m_parent = old.m_parent;
			if (old.m_parent != null)
			{
				int i = old.m_parent.m_children.IndexOf(old);
				old.m_parent.m_children[i] = t;
			}
			t.m_children.AddRange(old.m_children);
			foreach (Transform child in t.m_children) child.m_parent = t;
			old.m_children.Clear();
			old.m_parent = null;
			old.m_destroyed = true;
			m_components[m_components.IndexOf(old)] = t;
			m_transform = t;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in m_transform.m_children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}
	}
}
