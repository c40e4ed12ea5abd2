// Stand-in for the Omniata analytics SDK (OmniataSDK.Omniata): writes each launch and tracked event with its parameters to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OmniataSDK
{
	public class Omniata : MonoBehaviour
	{
		public enum LogLevel { Verbose, Debug, Info, Warn, Error }

		private static Omniata instance;

		public static Omniata Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("Omniata");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Omniata>();
				}
				return instance;
			}
		}

		private void Awake()
		{
			instance = this;
		}

		public void appDidLaunch(string apiKey, string userId, string org, LogLevel logLevel)
		{
			UnityEngine.Debug.Log("[Omniata] launch api_key=" + apiKey + " uid=" + userId + " org=" + org + " log_level=" + logLevel);
		}

		/// <summary>
		/// The event is only written to the log and never sent, unlike Omniata's SDK, which sends
		/// tracked events to its analytics service.
		/// </summary>
		public void TrackOm(string eventType, Dictionary<string, string> parameters)
		{
			string text = parameters == null ? "" : string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value));
			UnityEngine.Debug.Log("[Omniata] track " + eventType + " " + text);
		}
	}
}
