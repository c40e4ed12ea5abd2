// Stand-in for Heyzap's HZIncentivizedAd: available once fetched; Show writes it to the log and answers "show", "incentivized_result_complete" (or "incentivized_result_incomplete" after a test's own TestClosesNextAdEarly), then "hide" on later frames.
namespace Heyzap
{
	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		private const string DefaultTag = "default";

		private static AdDisplayListener listener;
		private static bool available;

		// Only a test's own call sets it: the next ad is closed by the player before its end.
		public static bool TestClosesNextAdEarly;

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
			string result = TestClosesNextAdEarly ? "incentivized_result_incomplete" : "incentivized_result_complete";
			TestClosesNextAdEarly = false;
			HeyzapAds.Answer(() => Notify("show"), () => Notify(result), () => Notify("hide"));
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
