// Part of the stand-in for the Unity engine: the driver `Player` (frame loop, messages, coroutines, deferred destroy, scene loading, printed output).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	public static class Player
	{
		public static TextWriter Out { get; set; } = Console.Out;
		public static List<string> Printed { get; } = new List<string>();
		public static List<Exception> Errors { get; } = new List<Exception>();
		public static string ActiveScene { get; set; }
		public static bool Quit { get; set; }
		public static int Battery { get; set; } = 100;
		public static HashSet<string> InstalledPackages { get; } = new HashSet<string>();
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		internal static int s_frame;
		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static string s_pendingScene;
		static bool s_endOfFrame;

		public static void Print(string line)
		{
			Out.WriteLine(line);
			Printed.Add(line);
		}

		public static void RegisterScene(string name, Action build)
		{
			s_scenes[name] = build;
		}

		public static void LoadScene(string name)
		{
			s_pendingScene = name;
		}

		// One frame: Start (first time), Update, coroutines, LateUpdate, end-of-frame coroutines, deferred destroys, pending scene load.
		public static void Step()
		{
			s_frame++;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject root in RootsSnapshot()) Collect(root, behaviours);

			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.m_started && mb.m_awoken && Runs(mb))
				{
					mb.m_started = true;
					object r = CallMessage(mb, "Start");
					if (r is IEnumerator routine) StartCoroutine(mb, routine);
				}
			}
			foreach (MonoBehaviour mb in behaviours)
				if (mb.m_started && Runs(mb)) CallMessage(mb, "Update");

			foreach (Coroutine co in new List<Coroutine>(s_coroutines))
			{
				if (co.m_done) continue;
				bool ready =
					co.m_wait == 0 ? s_frame >= co.m_frame :
					co.m_wait == 1 ? s_frame >= co.m_frame && Time.Now >= co.m_time - 1e-6 :
					co.m_wait == 3 ? co.m_inner.m_done : false;
				if (ready) Advance(co);
			}

			foreach (MonoBehaviour mb in behaviours)
				if (mb.m_started && Runs(mb)) CallMessage(mb, "LateUpdate");

			s_endOfFrame = true;
			try
			{
				foreach (Coroutine co in new List<Coroutine>(s_coroutines))
					if (!co.m_done && co.m_wait == 2 && co.m_frame <= s_frame) Advance(co);
			}
			finally { s_endOfFrame = false; }
			s_coroutines.RemoveAll(c => c.m_done);

			ProcessDestroys();
			LoadPendingScene();
			Input.EndFrame();
		}

		public static void Reset()
		{
			foreach (GameObject root in RootsSnapshot()) DestroyNow(root);
			s_roots.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_pendingScene = null;
			ActiveScene = null;
			s_frame = 0;
			Quit = false;
			Battery = 100;
			InstalledPackages.Clear();
			Input.Reset();
			Random.Reseed();
			PlayerPrefs.Invalidate();
			Printed.Clear();
			Errors.Clear();
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy;
		}

		static void Collect(GameObject go, List<MonoBehaviour> into)
		{
			if (go.m_destroyed) return;
			foreach (Component c in go.m_components)
				if (c is MonoBehaviour mb) into.Add(mb);
			foreach (Transform child in go.m_transform.m_children)
				Collect(child.gameObject, into);
		}

		// ---- scene roots

		internal static void AddRoot(GameObject go)
		{
			if (!s_roots.Contains(go)) s_roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			s_roots.Remove(go);
		}

		internal static void MoveRoot(GameObject go, bool last)
		{
			if (!s_roots.Remove(go)) return;
			if (last) s_roots.Add(go); else s_roots.Insert(0, go);
		}

		internal static List<GameObject> RootsSnapshot()
		{
			return new List<GameObject>(s_roots);
		}

		// ---- messages

		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo FindMethod(Type type, string name, Type[] signature)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
			m = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, signature, null);
				if (m != null) break;
			}
			s_methods[(type, name)] = m;
			return m;
		}

		internal static object CallMessage(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message, Type.EmptyTypes);
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				ReportError(mb.GetType().Name + "." + message, e.InnerException ?? e);
				return null;
			}
		}

		internal static void CallAwake(MonoBehaviour mb)
		{
			if (mb.m_awoken) return;
			mb.m_awoken = true;
			CallMessage(mb, "Awake");
		}

		// Sent by the device when the application is paused or resumed.
		internal static void SendApplicationPause(bool paused)
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject root in RootsSnapshot()) Collect(root, behaviours);
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.m_awoken || !Runs(mb)) continue;
				MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause", new[] { typeof(bool) });
				if (m == null) continue;
				try { m.Invoke(mb, new object[] { paused }); }
				catch (TargetInvocationException e) { ReportError(mb.GetType().Name + ".OnApplicationPause", e.InnerException ?? e); }
			}
		}

		internal static void ReportError(string where, Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine("[error] " + where + ": " + e);
		}

		// A GameObject's activeInHierarchy changed: Awake on activation, OnDisable and coroutine stop on deactivation.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (!go.inScene) return;
			Visit(go, active);
		}

		static void Visit(GameObject go, bool active)
		{
			if (go.m_destroyed || !go.m_activeSelf) return;
			foreach (Component c in new List<Component>(go.m_components))
			{
				if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
				if (active) CallAwake(mb);
				else
				{
					if (mb.m_awoken && mb.m_enabled) CallMessage(mb, "OnDisable");
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in new List<Transform>(go.m_transform.m_children))
				Visit(child.gameObject, active);
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_routine = routine;
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.m_routine.MoveNext())
				{
					co.m_done = true;
					return;
				}
			}
			catch (Exception e)
			{
				co.m_done = true;
				ReportError(co.m_owner.GetType().Name + "." + RoutineName(co.m_routine), e);
				return;
			}
			object y = co.m_routine.Current;
			co.m_frame = s_frame + 1;
			if (y is WaitForSeconds ws)
			{
				co.m_wait = 1;
				co.m_time = Time.Now + ws.m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				co.m_wait = 2;
				co.m_frame = s_endOfFrame ? s_frame + 1 : s_frame;
			}
			else if (y is Coroutine inner && inner != co)
			{
				co.m_wait = 3;
				co.m_inner = inner;
			}
			else co.m_wait = 0;
		}

		static string RoutineName(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			int a = n.IndexOf('<'), b = n.IndexOf('>');
			return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.m_owner == (object)mb) co.m_done = true;
		}

		// ---- destroy

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroys.Add(new KeyValuePair<Object, double>(obj, Time.Now + t));
		}

		static void ProcessDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_destroys.Count; i++)
				{
					if (s_destroys[i].Value <= Time.Now + 1e-6)
					{
						due.Add(s_destroys[i].Key);
						s_destroys.RemoveAt(i--);
					}
				}
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform tr)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + tr.name + "' instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			bool inScene = go.inScene;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			Collect(go, behaviours);
			if (inScene)
			{
				foreach (MonoBehaviour mb in behaviours)
					if (mb.m_awoken && !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy) CallMessage(mb, "OnDisable");
				foreach (MonoBehaviour mb in behaviours)
					if (mb.m_awoken && !mb.m_destroyed) CallMessage(mb, "OnDestroy");
			}
			if (go.m_destroyed) return;
			Transform p = go.m_transform.m_parent;
			if (p != null) p.m_children.Remove(go.m_transform);
			else RemoveRoot(go);
			MarkDestroyed(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
			{
				c.m_destroyed = true;
				if (c is MonoBehaviour mb) StopCoroutines(mb);
			}
			foreach (Transform child in go.m_transform.m_children) MarkDestroyed(child.gameObject);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && mb.m_awoken && c.m_gameObject.inScene)
			{
				if (mb.m_enabled && c.m_gameObject.activeInHierarchy) CallMessage(mb, "OnDisable");
				CallMessage(mb, "OnDestroy");
			}
			if (c.m_destroyed) return;
			c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
			if (c is MonoBehaviour m) StopCoroutines(m);
		}

		// ---- scenes

		static void LoadPendingScene()
		{
			if (s_pendingScene == null) return;
			string name = s_pendingScene;
			s_pendingScene = null;
			if (!s_scenes.TryGetValue(name, out Action build))
			{
				ReportError("SceneManager.LoadScene", new InvalidOperationException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"));
				return;
			}
			foreach (GameObject root in RootsSnapshot())
				if (!root.m_keep) DestroyNow(root);
			ActiveScene = name;
			try
			{
				build();
			}
			catch (Exception e)
			{
				ReportError("Scene " + name, e);
			}
		}
	}
}
