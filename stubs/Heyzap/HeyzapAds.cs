// Stand-in for the Heyzap ads SDK (Heyzap.HeyzapAds): starting the SDK, and the frame runner that answers ad display listeners on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
	public class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		private static Runner runner;
		private static readonly Queue<Action> pending = new Queue<Action>();
		private static int armed;

		// Started with no options, the SDK fetches interstitials by itself: at the start and after each one is shown.
		internal static bool fetchesInterstitials;

		public static void Start(string publisherKey, int options)
		{
			UnityEngine.Debug.Log("[Heyzap] started publisher=" + publisherKey + " options=" + options);
			fetchesInterstitials = options == FLAG_NO_OPTIONS;
			if (fetchesInterstitials)
			{
				HZInterstitialAd.Fetch();
			}
		}

		// Queues listener answers; each is given on its own frame, the first on a frame after this one.
		internal static void Answer(params Action[] answers)
		{
			if (runner == null)
			{
				pending.Clear();
				armed = 0;
				var go = new GameObject("HeyzapAds");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			foreach (var answer in answers)
			{
				pending.Enqueue(answer);
			}
		}

		private class Runner : MonoBehaviour
		{
			private void Update()
			{
				if (armed > 0)
				{
					armed--;
					pending.Dequeue()();
				}
			}

			private void LateUpdate()
			{
				armed = pending.Count;
			}
		}
	}
}
