// Stand-in for Heyzap's HZIncentivizedAd: available once fetched; Show writes it to the log and answers "show", "incentivized_result_complete", then "hide" on later frames.
namespace Heyzap
{
	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		private const string DefaultTag = "default";

		private static AdDisplayListener listener;
		private static bool available;

		public static void Fetch()
		{
			available = true;
		}

		public static bool IsAvailable()
		{
			return available;
		}

		public static void Show()
		{
			if (!available)
			{
				return;
			}
			available = false;
			UnityEngine.Debug.Log("[Heyzap] incentivized ad shown");
			HeyzapAds.Answer(() => Notify("show"), () => Notify("incentivized_result_complete"), () => Notify("hide"));
		}

		public static void SetDisplayListener(AdDisplayListener displayListener)
		{
			listener = displayListener;
		}

		private static void Notify(string adState)
		{
			if (listener != null)
			{
				listener(adState, DefaultTag);
			}
		}
	}
}
