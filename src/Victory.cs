/*
 * Plays a victory badge animation and then reveals the earned gems one at a time. Show registers
 * the badge's trigger, finish and complete handlers. The trigger either starts the gem sequence or
 * skips straight to the badge's finish animation, and each gem's complete event schedules the next
 * gem 0.7 seconds later. The badge's finish and complete events then hide the gems and raise
 * onComplete.
 */
using UnityEngine;

public class Victory : MonoBehaviour {
	[SerializeField]
	LWFObject lwfBadge;
	[SerializeField]
	LWFObject lwfShine;
	[SerializeField]
	LWFObject[] lwfGemList;
	int gem;
	int totalGem;
	bool noGem;

	public event System.Action onComplete;

	/// <summary>
	/// Gem counting restarts at index 0, so ShowGem begins with lwfGemList[0]; totalGem is how many
	/// gems will be revealed.
	/// </summary>
	public void Show (int gem, bool noGem) {
		this.noGem = noGem;

		totalGem = gem;
		this.gem = 0;

		transform.FindChild("Shine").gameObject.SetActive(false);

		lwfBadge.AddEventHandler("trigger", OnBadgeTrigger, null);
		lwfBadge.AddEventHandler("finish", OnBadgeFinish, null);
		lwfBadge.AddEventHandler("complete", OnBadgeComplete, null);
	}

	void OnBadgeTrigger (LWF.Movie movie, LWF.Button button) {
		if (!noGem) {
			lwfBadge.ClearEventHandler("trigger");

			for (int i = 1; i <= Stage.MaxGem; i ++) {
				transform.FindChild("Gem "+i).gameObject.SetActive(true);
			}

			ShowGem();
		}else {
			Finish();
		}
	}

	/// <summary>
	/// The last gem gets its own sound: with totalGem 3, gems 0 and 1 play sfx gem 1 and gem 2
	/// plays sfx gem 2.
	/// </summary>
	void ShowGem () {
		lwfGemList[gem].GotoAndPlayMovie("_root.mc", "show",false);
		lwfGemList[gem].AddEventHandler("complete", OnGemComplete, null);

		// AUDIO
		if(gem < totalGem - 1) Audio.PlaySfx("sfx gem 1");
		else Audio.PlaySfx("sfx gem 2");
		// END AUDIO
	}

	void OnGemComplete (LWF.Movie movie, LWF.Button button) {
		lwfGemList[gem].ClearEventHandler("complete");

		if (++ gem < totalGem) {
			Invoke("ShowGem", 0.7f);
		}else {
			if (gem == Stage.MaxGem) {
				transform.FindChild("Shine").gameObject.SetActive(true);
			}
			Finish();
		}
	}

	void Finish () {
		lwfBadge.GotoAndPlayMovie("_root.mc", "finish",false);
	}

	void OnBadgeFinish (LWF.Movie movie, LWF.Button button) {
		lwfBadge.ClearEventHandler("finish");

		transform.FindChild("Shine").gameObject.SetActive(false);

		for (int i = 1; i <= Stage.MaxGem; i ++) {
			transform.FindChild("Gem "+i).gameObject.SetActive(false);
		}
	}

	void OnBadgeComplete (LWF.Movie movie, LWF.Button button) {
		onComplete();
	}

	void OnShineComplete (LWF.Movie movie, LWF.Button button) {
		lwfShine.ClearEventHandler("complete");

		transform.FindChild("Shine").gameObject.SetActive(false);

		Finish();
	}
}
