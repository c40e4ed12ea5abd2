// Stand-in for Heyzap's HZInterstitialAd: available once fetched; Show answers "show" then "hide" on later frames.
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
			available = false;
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
