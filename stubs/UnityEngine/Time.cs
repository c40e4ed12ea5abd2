// Stand-in for Unity's Time (UnityEngine): simulated clock stepped by EngineHost.Frame; scaled and unscaled time.
namespace UnityEngine
{
	public static class Time
	{
		internal static double scaledTime;
		internal static double realTime;
		internal static double fixedTimeValue;
		internal static float scaledDelta;
		internal static float realDelta;
		internal static bool inFixedUpdate;
		private static float scale = 1f;

		public static float time { get { return inFixedUpdate ? (float)fixedTimeValue : (float)scaledTime; } }
		public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : scaledDelta; } }
		public static float unscaledTime { get { return (float)realTime; } }
		public static float unscaledDeltaTime { get { return realDelta; } }
		/// <summary>
		/// Reads the same field as unscaledTime, while Unity's reads real time elapsed since
		/// startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static int frameCount;
		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			scaledTime = realTime = fixedTimeValue = 0;
			scaledDelta = realDelta = 0f;
			inFixedUpdate = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
