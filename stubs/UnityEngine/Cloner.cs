// Part of the stand-in for the Unity engine: Instantiate (clones a hierarchy and its components' fields, remapping references inside it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal sealed class Cloner
	{
		readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		static readonly object Skip = new object();
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Transform parent)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component comp) source = comp.gameObject;
			if (source == null)
			{
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}

			Cloner cloner = new Cloner();
			GameObject root = cloner.CloneTree(source);
			cloner.CopyAllFields();
			root.m_name = source.m_name + "(Clone)";

			if (parent != null)
			{
				root.m_transform.m_parent = parent;
				parent.m_children.Add(root.m_transform);
				root.m_template = false;
			}
			else
			{
				root.m_template = false;
				Player.AddRoot(root);
			}
			if (root.activeInHierarchy) Player.ActivationChanged(root, true);
			return cloner.map[original];
		}

		GameObject CloneTree(GameObject src)
		{
			GameObject go = new GameObject(src.m_name, true);
			go.m_activeSelf = src.m_activeSelf;
			if (src.m_transform is RectTransform)
				go.ReplaceTransform((RectTransform)go.CreateComponent(typeof(RectTransform)));
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = go.CreateComponent(c.GetType());
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				if (child.m_gameObject.m_destroyed) continue;
				GameObject cc = CloneTree(child.gameObject);
				cc.m_transform.m_parent = go.m_transform;
				cc.m_template = false;
				go.m_transform.m_children.Add(cc.m_transform);
			}
			return go;
		}

		void CopyAllFields()
		{
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
			{
				if (pair.Key is Transform st)
				{
					Transform dt = (Transform)pair.Value;
					dt.m_localPosition = st.m_localPosition;
					dt.m_localRotation = st.m_localRotation;
					dt.m_localScale = st.m_localScale;
					if (st is RectTransform sr && dt is RectTransform dr)
					{
						dr.m_sizeDelta = sr.m_sizeDelta;
						dr.m_pivot = sr.m_pivot;
					}
				}
				else if (pair.Key is Component sc)
				{
					Component dc = (Component)pair.Value;
					if (sc is Behaviour sb) ((Behaviour)dc).m_enabled = sb.m_enabled;
					CopyFields(sc, dc, sc.GetType(), 0);
				}
			}
		}

		static bool IsEngine(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		// Copies the fields declared from `type` down to (not including) the engine's base classes.
		void CopyFields(object src, object dst, Type type, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral) continue;
					if (!engine)
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
						if (!Serializable(f.FieldType, 0)) continue;
					}
					object v = CopyValue(f.GetValue(src), engine, depth);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		// Types Unity's serializer copies for game classes.
		static bool Serializable(Type t, int depth)
		{
			if (depth > 10) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], depth + 1);
			if (t.IsValueType && IsEngine(t)) return true;
			if (t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition;
		}

		object CopyValue(object v, bool engine, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			if (v is UnityEventBase) return Activator.CreateInstance(t, true);
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Delegate) return engine ? v : Skip;
			if (depth > 10) return engine ? v : Skip;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), engine, depth + 1);
					copy.SetValue(e == Skip ? null : e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e = CopyValue(item, engine, depth + 1);
					copy.Add(e == Skip ? null : e);
				}
				return copy;
			}
			if ((t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly) || (engine && IsEngine(t)))
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, copy, t, depth + 1);
				return copy;
			}
			return engine ? v : Skip;
		}
	}
}
