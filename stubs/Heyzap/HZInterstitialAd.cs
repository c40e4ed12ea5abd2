// Stand-in for Heyzap's HZInterstitialAd: available once fetched (by itself when the SDK started with no options); Show writes it to the log and answers "show" then "hide" on later frames.
namespace Heyzap
{
	public class HZInterstitialAd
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
			available = HeyzapAds.fetchesInterstitials;
			UnityEngine.Debug.Log("[Heyzap] interstitial ad shown");
			HeyzapAds.Answer(() => Notify("show"), () => Notify("hide"));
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
