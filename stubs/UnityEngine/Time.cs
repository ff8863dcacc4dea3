// Part of the stand-in for the Unity engine: Time (simulated, 30 frames a second) and Random (seeded, repeatable).
namespace UnityEngine
{
	public static class Time
	{
		const int FramesPerSecond = 30;

		internal static double Now { get { return (double)Player.s_frame / FramesPerSecond; } }

		public static int frameCount { get { return Player.s_frame; } }

		public static float time { get { return (float)Now; } }

		public static float deltaTime { get { return 1f / FramesPerSecond; } }

		public static float realtimeSinceStartup { get { return (float)Now; } }
	}

	public static class Random
	{
		const int Seed = 12345;
		static System.Random s_random = new System.Random(Seed);

		internal static void Reseed()
		{
			s_random = new System.Random(Seed);
		}

		// max exclusive
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min > max) return s_random.Next(max + 1, min + 1);
			return s_random.Next(min, max);
		}

		// max inclusive
		public static float Range(float min, float max)
		{
			return min + value * (max - min);
		}

		public static float value
		{
			get { return (float)(s_random.Next(0, (1 << 24) + 1) / (double)(1 << 24)); }
		}
	}
}
