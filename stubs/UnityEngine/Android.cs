// Part of the stand-in for the Unity engine: AndroidJavaClass/AndroidJavaObject answering the few device calls the game makes (battery level, installed packages), and Handheld.
using System;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string java_class;
		internal readonly object[] java_args;

		public AndroidJavaObject(string className, params object[] args)
		{
			java_class = className;
			java_args = args ?? new object[0];
		}

		public void Dispose()
		{
		}

		public void Call(string methodName, params object[] args)
		{
			Answer(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) =>
			Cast<ReturnType>(methodName, Answer(methodName, args ?? new object[0]));

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (java_class == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return Cast<FieldType>(fieldName, new AndroidJavaObject("android.app.Activity"));
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field " + fieldName + " in " + java_class);
		}

		static T Cast<T>(string name, object value)
		{
			if (value is T t) return t;
			if (value == null && default(T) == null) return default(T);
			throw new AndroidJavaException("java.lang.ClassCastException: " + name + " does not return " + typeof(T).Name);
		}

		object Answer(string method, object[] args)
		{
			switch (java_class + "." + method)
			{
				case "android.app.Activity.registerReceiver":
					// sticky broadcast: returns the last Intent matching the filter
					if (args.Length == 2 && args[1] is AndroidJavaObject filter
						&& filter.java_class == "android.content.IntentFilter"
						&& filter.java_args.Length == 1 && (filter.java_args[0] as string) == "android.intent.action.BATTERY_CHANGED")
						return new AndroidJavaObject("android.content.Intent", "android.intent.action.BATTERY_CHANGED");
					return null;
				case "android.content.Intent.getIntExtra":
					if (args.Length == 2 && args[0] is string extra && args[1] is int fallback)
					{
						if ((java_args.Length == 1 ? java_args[0] as string : null) == "android.intent.action.BATTERY_CHANGED")
						{
							if (extra == "level") return Player.Battery;
							if (extra == "scale") return 100;
						}
						return fallback;
					}
					break;
				case "android.app.Activity.getPackageManager":
					if (args.Length == 0)
						return new AndroidJavaObject("android.content.pm.PackageManager");
					break;
				case "android.content.pm.PackageManager.getPackageInfo":
					if (args.Length == 2 && args[0] is string package && args[1] is int)
					{
						if (Player.InstalledPackages.Contains(package))
							return new AndroidJavaObject("android.content.pm.PackageInfo", package);
						throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + package);
					}
					break;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + method + " in " + java_class);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
			Player.Print("[device] vibrate");
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Player.Print("[device] movie " + path);
			return true;
		}
	}
}
