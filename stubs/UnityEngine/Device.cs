// Part of the stand-in for the Unity engine: the device side (Input, Screen, Application, QualitySettings, Debug).
using System;

namespace UnityEngine
{
	public static class Input
	{
		static float s_x, s_y;
		static bool s_held, s_down, s_up;
		static readonly System.Collections.Generic.HashSet<string> s_keys = new System.Collections.Generic.HashSet<string>();

		public static Vector3 mousePosition { get { return new Vector3(s_x, s_y, 0f); } }

		public static bool GetMouseButton(int button) { return button == 0 && s_held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }

		public static bool GetKeyDown(string name)
		{
			return s_keys.Contains(name.ToLowerInvariant());
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return GetKeyDown(KeyName(key.ToString()));
		}

		static string KeyName(string keyCode)
		{
			switch (keyCode)
			{
				case "LeftArrow": return "left";
				case "RightArrow": return "right";
				case "UpArrow": return "up";
				case "DownArrow": return "down";
				default: return keyCode.ToLowerInvariant();
			}
		}

		// ---- host side: these hold for the next frame run by Player.Step, then clear

		public static void SetMouse(float x, float y)
		{
			s_x = x;
			s_y = y;
		}

		public static void Press()
		{
			s_held = true;
			s_down = true;
		}

		public static void Release()
		{
			s_held = false;
			s_up = true;
		}

		public static void PressKey(string name)
		{
			s_keys.Add(name.ToLowerInvariant());
		}

		internal static void EndFrame()
		{
			s_down = false;
			s_up = false;
			s_keys.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			s_held = false;
			s_x = 0f;
			s_y = 0f;
		}
	}

	public static class Screen
	{
		public static int width { get { return 1472; } }
		public static int height { get { return 2592; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		// The device reports a local network: the ad and web stand-ins serve their blank content locally.
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static int targetFrameRate { get; set; } = -1;

		public static string streamingAssetsPath { get { return Player.StreamingAssetsPath; } }

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name)
		{
			Player.LoadScene(name);
		}

		public static void Quit()
		{
			Player.Quit = true;
		}

		public static void OpenURL(string url)
		{
			Player.Print("[device] open URL " + url);
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Debug
	{
		static readonly bool s_log = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

		public static void Log(object message)
		{
			if (s_log) Console.Error.WriteLine("[log] " + message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("[warning] " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("[error] " + message);
		}
	}
}
