// Stand-in for Heyzap's HZVideoAd: holds the display listener GameOps sets; the game shows no such ad.
namespace Heyzap
{
	public class HZVideoAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		private static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener displayListener)
		{
			listener = displayListener;
		}
	}
}
