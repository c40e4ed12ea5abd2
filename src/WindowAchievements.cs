/*
 * Shows the achievement list as pages of eight fixed slots, with three pages. Awake caches the
 * slot transforms and page label once. OnEnable hooks the Prev, Next and Claim buttons and always
 * reopens at page 1, while OnDisable removes the same listeners so re-enabling does not add them
 * twice. ShowPage stores the page and ShowAchievements redraws every slot from Achievement's
 * state. Claiming saves and then redraws the current page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Window: Achievements
public class WindowAchievements : MonoBehaviour {
	/// <summary>
	/// Slots per page; the slots must be named Achievement 0 through Achievement 7 under
	/// Achievements Display.
	/// </summary>
	const int countPerPage = 8;

	int page;
	int totalPage;

	Transform[] transformAchievementList;
	Text textPage;

	void Awake () {
		totalPage = 3;

		transformAchievementList = new Transform[countPerPage];
		Transform parent = transform.FindChild("Achievements Display");
		for (int i = 0; i < countPerPage; i ++) {
			transformAchievementList[i] = parent.FindChild("Achievement "+i);
		}

		textPage = transform.Find("Page Display/Text").GetComponent<Text>();
	}

	void OnEnable () {
		transform.FindChild("Button Prev").GetComponent<Button>().onClick.AddListener(OnClickPrev);
		transform.FindChild("Button Next").GetComponent<Button>().onClick.AddListener(OnClickNext);
		transform.FindChild("Button Claim").GetComponent<Button>().onClick.AddListener(OnClickClaim);

		ShowPage(1);
	}

	void OnDisable () {
		transform.FindChild("Button Prev").GetComponent<Button>().onClick.RemoveListener(OnClickPrev);
		transform.FindChild("Button Next").GetComponent<Button>().onClick.RemoveListener(OnClickNext);
		transform.FindChild("Button Claim").GetComponent<Button>().onClick.RemoveListener(OnClickClaim);
	}

	void ShowPage (int page) {
		this.page = page;

		ShowAchievements();
	}

	void ShowAchievements () {
		textPage.text = page + " / " + totalPage;

		for (int i = 0; i < countPerPage; i ++) {
			Transform panelAchievement;

			// Maps a slot to an achievement id: page 2, slot 3 gives (2 - 1) * 8 + 3 = 11.
			int id = (page - 1) * countPerPage + i;

			// Both panels are hidden first, so slots past the last achievement, as on a partly
			// filled final page, stay empty.
			transformAchievementList[i].FindChild("Unlocked").gameObject.SetActive(false);
			transformAchievementList[i].FindChild("Locked").gameObject.SetActive(false);

			if (id < Achievement.TotalAchievements) {
				if (Achievement.IsUnlocked(id)) {
					panelAchievement = transformAchievementList[i].FindChild("Unlocked");
				}else {
					panelAchievement = transformAchievementList[i].FindChild("Locked");
				}
				panelAchievement.gameObject.SetActive(true);

				// Load achievement
				panelAchievement.FindChild("Icon").GetComponent<MultiImage>().index = id;
				panelAchievement.FindChild("Text Title").GetComponent<Text>().text = Achievement.GetTitle(id).ToUpper();
				panelAchievement.FindChild("Text Description").GetComponent<Text>().text = Achievement.GetDescription(id);

				Transform rewardDisplay = panelAchievement.FindChild("Reward Display");
				if (Achievement.IsClaimed(id)) {
					panelAchievement.FindChild("Claimed").gameObject.SetActive(true);
					panelAchievement.FindChild("Text Reward").gameObject.SetActive(false);
					rewardDisplay.gameObject.SetActive(false);
				}else {
					// For a locked, unclaimed achievement the Claimed marker is left in whatever
					// state it already has.
					if (Achievement.IsUnlocked(id)) {
						panelAchievement.FindChild("Claimed").gameObject.SetActive(false);
					}
					
					panelAchievement.FindChild("Text Reward").gameObject.SetActive(true);
					rewardDisplay.gameObject.SetActive(true);
					rewardDisplay.FindChild("Text").GetComponent<Text>().text = Achievement.GetReward(id).ToString();
				}
			}
		}

		// Prev and Next are hidden at the ends, which keeps page within 1 to totalPage because
		// they are the only way to change it besides OnEnable.
		transform.FindChild("Button Prev").gameObject.SetActive(page > 1);
		transform.FindChild("Button Next").gameObject.SetActive(page < totalPage);

		transform.FindChild("Button Claim").GetComponent<Button>().interactable = Achievement.HasUnclaimed();
	}

	//************************************
	// Events
	//************************************

	void OnClickPrev () {
		ShowPage(page - 1);
		
		// AUDIO
		Audio.PlaySfx("sfx click");
		// END AUDIO
	}

	void OnClickNext () {
		ShowPage(page + 1);
		
		// AUDIO
		Audio.PlaySfx("sfx click");
		// END AUDIO
	}

	/// <summary>
	/// Claims every unclaimed reward, persists it, then redraws without changing page so the
	/// Claimed markers and the Claim button update.
	/// </summary>
	void OnClickClaim () {
		Achievement.ClaimAll();
		Data.Save();

		ShowAchievements();

		// AUDIO
		Audio.PlaySfx("sfx claim");
		// END AUDIO
	}
}
