/*
 * Drives the main menu scene. Start caches the canvas's buttons, texts and stage badges by child
 * name, wires their click handlers, and subscribes to gold, gem and achievement events, which
 * OnDestroy drops again. Clicks go through OpenWindow, which shows one window from windowList at a
 * time behind the overlay and attaches per-window listeners that CloseWindow removes. Each close
 * recomputes the notification badges and the two-step tutorial gating, which enables or disables
 * navigation buttons. Delayed checks after load may open the new-hero, completion and rating
 * windows, and a one-second repeating call refreshes hero cooldown timers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;

public class UI : MonoBehaviour {
	/// <summary>
	/// Values index windowList directly in OpenWindow, so the window array must follow this order;
	/// None marks that no window is open and is not passed to OpenWindow anywhere in this class.
	/// </summary>
	public enum WindowId {Team, Upgrades, Shop, Journal, Achievements, StageInfo, Settings, NewHero, Completion, Rating, None};

	const int MenuCount = 5;

	// Prefabs
	[SerializeField] GameObject[] windowList;
	[SerializeField] Transform canvas;
	[SerializeField] GameObject overlay;
	[SerializeField] GameObject cheatSheet;
	[SerializeField] GameObject transitionPrefab;
	[SerializeField] GameObject windowAchievementUnlockPrefab;
	[SerializeField] GameObject tutorialTeam;
	[SerializeField] GameObject tutorialUpgrades;

	Button buttonTeam;
	Button buttonUpgrades;
	Button buttonShop;
	Button buttonJournal;
	Button buttonAchievements;
	Button buttonSettings;
	Button buttonAddGold;

	// Window
	WindowId windowId;
	/// <summary>
	/// Set by CheckHeroUnlocking before it opens the NewHero window, which reads it to fill in the
	/// image and texts.
	/// </summary>
	Hero.Id unlockedHero;

	// State: Normal
	Transform topMenu;
	Transform navigation;
	Transform teamStatus;
	/// <summary>
	/// Indexed by stage number from 1 to TotalStages; slot 0 stays null.
	/// </summary>
	Transform[] transformStageList;
	Text textGold;
	Text textGem;
	Text textAchievementCount;
	GameObject currentWindow;
	/// <summary>
	/// Indexed by Hero.Id value; slot 0 is never filled, since every loop over heroes here starts
	/// at 1.
	/// </summary>
	Text[] textCooldownList;
	/// <summary>
	/// The achievement popup currently shown, if any; a new unlock hides it before showing its own.
	/// </summary>
	GameObject windowAchievementUnlock;
	int animatedGold;
	int goldUpdate;

	// Others
	int cheatClick;

//----------------------------------------------------------------------
// MonoBehaviour methods
//----------------------------------------------------------------------

	void Start () {
		// Starts as None, so the first OpenWindow call never matches it and the delayed popup
		// checks are not blocked.
		windowId = WindowId.None;
		topMenu = canvas.FindChild("Top Menu");
		navigation = canvas.FindChild("Navigation");
		teamStatus = canvas.FindChild("Team Status");
		buttonTeam = navigation.FindChild("Button Team").GetComponent<Button>();
		buttonTeam.onClick.AddListener(OnClickTeam);
		buttonUpgrades = navigation.FindChild("Button Upgrades").GetComponent<Button>();
		buttonUpgrades.onClick.AddListener(OnClickUpgrades);
		buttonShop = navigation.FindChild("Button Shop").GetComponent<Button>();
		buttonShop.onClick.AddListener(OnClickShop);
		buttonJournal = navigation.FindChild("Button Journal").GetComponent<Button>();
		buttonJournal.onClick.AddListener(OnClickJournal);
		buttonAchievements = navigation.FindChild("Button Achievements").GetComponent<Button>();
		buttonAchievements.onClick.AddListener(OnClickAchievements);
		buttonSettings = topMenu.FindChild("Button Settings").GetComponent<Button>();
		buttonSettings.onClick.AddListener(OnClickSettings);
		buttonAddGold = topMenu.FindChild("Button Add Gold").GetComponent<Button>();
		buttonAddGold.onClick.AddListener(OnClickAddGold);
		textGold = topMenu.Find("Gold Display/Container/Text").GetComponent<Text>();
		textGem = topMenu.Find("Gem Display/Container/Text").GetComponent<Text>();
		textAchievementCount = topMenu.Find("Achievement Display/Container/Text").GetComponent<Text>();
		// Each hero's status row is a child of Team Status named after the enum value, with its
		// timer text under it.
		textCooldownList = new Text[Hero.TotalHeroes];
		for (int i=1; i<Hero.TotalHeroes; i++) {
			Hero.Id heroId = (Hero.Id)i;
			textCooldownList[i] = teamStatus.Find(heroId+"/Text Time").GetComponent<Text>();
		}
		// One extra slot lets stage numbers index the array directly. Every badge shares
		// OnClickStage, which recovers the stage number from the name of the badge's parent.
		transformStageList = new Transform[Stage.TotalStages+1];
		for (int i=1; i<=Stage.TotalStages; i++) {
			transformStageList[i] = canvas.Find("Map/Path/Stage "+i);
			Transform transformBadge = transformStageList[i].FindChild("Badge");
			transformBadge.GetComponent<Button>().onClick.AddListener(OnClickStage);
		}
		// The three startup popups wait half a second. The completion and rating checks each skip
		// themselves if a window is already open when they run, and each sets a saved flag so that
		// it appears only once.
		Invoke("CheckHeroUnlocking", 0.5f);
		Invoke("CheckGameCompletion", 0.5f);
		Invoke("CheckRatingPopup", 0.5f);
		// Refreshes the cooldown timers every second from now until OnDestroy cancels it.
		InvokeRepeating("UpdateTeamCooldown", 0, 1);
		DisplayTeamStatus();
		CheckNotifications();
		DisplayGold(Data.GetGold());
		DisplayGem(Data.GetUnlockedGem());
		DisplayAchievementCount(Achievement.GetUnlockedCount());
		DisplayStage();
		// The handlers are attached through the Data and Achievement types rather than an
		// instance, so OnDestroy must detach them or they would keep firing into this component
		// after the scene unloads.
		Data.onGoldChange += AnimateGold;
		Data.onGemChange += DisplayGem;
		Achievement.onUnlockedCountChange += DisplayAchievementCount;
		Achievement.onUnlock += OnUnlockAchievement;
		Audio.PlayBgm("bgm menu", true);
		Audio.FadeBgm(Bgm.FadeType.In, 0.5f);
		canvas.FindChild("Button Cheat").GetComponent<Button>().onClick.AddListener(OnClickCheat);
		// Runs after the badge buttons are wired, because a pending tutorial disables them.
		CheckTutorial();
		// Preloads an incentivized ad so that one may be ready later.
		Heyzap.HZIncentivizedAd.Fetch();
	}

	void OnDestroy () {
		CancelInvoke("UpdateTeamCooldown");
		Data.onGoldChange -= AnimateGold;
		Data.onGemChange -= DisplayGem;
		Achievement.onUnlockedCountChange -= DisplayAchievementCount;
		Achievement.onUnlock -= OnUnlockAchievement;
	}

//----------------------------------------------------------------------
// Private methods
//----------------------------------------------------------------------

	void DisplayGold (int value) {
		textGold.text = GlobalServices.ToCurrencyFormat(value);
	}

	/// <summary>
	/// Gold changes animate from the previous amount to the new one; DisplayGold sets the text
	/// directly only for the initial value in Start.
	/// </summary>
	void AnimateGold (int prevGold, int gold) {
		textGold.GetComponent<NumberAnimator>().StartAnimate(prevGold, gold);
	}

	void DisplayGem (int value) {
		textGem.text = GlobalServices.ShowDigit(value, 2)+" / "+120;
	}

	void DisplayAchievementCount (int value) {
		textAchievementCount.text = GlobalServices.ShowDigit(value, 2)+" / "+Achievement.TotalAchievements;
	}

	/// <summary>
	/// If a popup is still up, its pending timed close is cancelled and it is hidden now. Otherwise
	/// the old Invoke, which acts on this field, would hide the new popup before its four seconds
	/// were up.
	/// </summary>
	void OnUnlockAchievement (int id) {
		if (windowAchievementUnlock != null) {
			CancelInvoke("CloseWindowAchievementUnlock");
			CloseWindowAchievementUnlock();
		}
		windowAchievementUnlock = Instantiate(windowAchievementUnlockPrefab);
		windowAchievementUnlock.transform.SetParent(canvas, false);
		// The achievement id picks both the icon frame and the title and reward texts.
		windowAchievementUnlock.transform.FindChild("Icon").GetComponent<MultiImage>().index = id;
		windowAchievementUnlock.transform.FindChild("Text Title").GetComponent<Text>().text = Achievement.GetTitle(id);
		windowAchievementUnlock.transform.FindChild("Text Reward").GetComponent<Text>().text = Achievement.GetReward(id).ToString();
		windowAchievementUnlock.GetComponent<WindowTween>().Show();
		Invoke("CloseWindowAchievementUnlock", 4);
		Audio.PlaySfx("sfx achievement");
	}

	void CloseWindowAchievementUnlock () {
		windowAchievementUnlock.GetComponent<WindowTween>().Hide(destroy:true);
	}

	void DisplayStage () {
		Transform transformMap = canvas.FindChild("Map").transform;
		// The unlocked count is used as the stage number of the last unlocked stage.
		Transform transformLastUnlocked = transformStageList[Stage.GetUnlockedCount()].transform;
		float rightBoundary = -transformMap.GetComponent<RectTransform>().sizeDelta.x/100+MainCamera.GetHalfWidth();
		// Positions are divided by 100 to go from the map's local units to world units. Example: a
		// badge at local x 1040 gives -(1040-40)/100 = -10. With a half width of 5 and a map 3000
		// wide, the limits are -5 and -3000/100+5 = -25, so -10 is kept. A badge at x 200 gives
		// -1.6, which is clamped to -5.
		float displayX = -(transformLastUnlocked.localPosition.x-40)/100;
		if (displayX > -MainCamera.GetHalfWidth()) {
			displayX = -MainCamera.GetHalfWidth();
		} else if (displayX < rightBoundary) {
			displayX = rightBoundary;
		}
		transformMap.position = new Vector3(displayX, 0);
		for (int i=1; i<=Stage.TotalStages; i++) {
			Transform transformBadge = transformStageList[i].FindChild("Badge");
			Text textStageNumber = null;
			// Stages from FinalStage onward have no number text or gem display, so those lookups
			// are skipped for them.
			bool hasText = i<Stage.FinalStage;
			if (hasText) {
				textStageNumber = transformStageList[i].FindChild("Text").GetComponent<Text>();
				textStageNumber.text = ""+i;
			}
			// Badge frames are 0 for locked, 1 for unlocked but not cleared, 2 for cleared, and 3
			// for cleared perfectly. Only locked badges are made non-interactable.
			if (Stage.IsUnlocked(i)) {
				if (Stage.IsCleared(i)) {
					if (Stage.IsPerfect(i)) {
						transformBadge.GetComponent<MultiImage>().index = 3;
						if (hasText) {
							textStageNumber.color = new Color(1, 1, 0.8f);
							textStageNumber.GetComponent<Outline>().effectColor = new Color(0.5f, 0.18f, 0f);
						}
					} else {
						transformBadge.GetComponent<MultiImage>().index = 2;
						if (hasText) {
							textStageNumber.color = new Color(0.9f, 0.9f, 0.9f);
							textStageNumber.GetComponent<Outline>().effectColor = new Color(0.03f, 0.19f, 0.3f);
						}
					}
				} else {
					transformBadge.GetComponent<MultiImage>().index = 1;
					if (hasText) {
						textStageNumber.color = new Color(0.9f, 0.9f, 0.9f);
						textStageNumber.GetComponent<Outline>().effectColor = new Color(0f, 0.19f, 0f);
					}
				}
				transformBadge.GetComponent<Button>().interactable = true;
			} else {
				transformBadge.GetComponent<MultiImage>().index = 0;
				transformBadge.GetComponent<Button>().interactable = false;
				if (hasText) {
					textStageNumber.color = new Color(0.7f, 0.7f, 0.7f);
					textStageNumber.GetComponent<Outline>().effectColor = new Color(0.14f, 0.14f, 0.14f);
				}
			}
			if (i<Stage.FinalStage) {
				Transform transformGemDisplay = transformStageList[i].FindChild("Gem Display");
				for (int j=1; j<=Stage.MaxGem; j++) {
					// Gem j is shown when j is at most the number of gems acquired. With 2 of 3
					// acquired, Gem 1 and Gem 2 show and Gem 3 is hidden.
					transformGemDisplay.FindChild("Gem "+j).gameObject.SetActive(j<=Stage.GetGemAcquired(i));
				}
			}
		}
	}

//----------------------------------------------------------------------
// Team methods
//----------------------------------------------------------------------

	void DisplayTeamStatus () {
		// Each hero row takes one of three states. Locked shows Disabled, Locked and Text Locked;
		// unlocked and cooling down shows Disabled and Text Time; unlocked and ready shows only
		// Text Ready.
		for (int i=1; i<Hero.TotalHeroes; i++) {
			Hero.Id heroId = (Hero.Id)i;
			Transform transformHero = teamStatus.FindChild(""+heroId);
			transformHero.FindChild("Disabled").gameObject.SetActive(!HeroStatus.IsUnlocked(heroId) || !HeroStatus.IsCooldownReady(heroId));
			transformHero.FindChild("Locked").gameObject.SetActive(!HeroStatus.IsUnlocked(heroId));
			transformHero.FindChild("Text Locked").gameObject.SetActive(!HeroStatus.IsUnlocked(heroId));
			transformHero.FindChild("Text Time").gameObject.SetActive(HeroStatus.IsUnlocked(heroId) && !HeroStatus.IsCooldownReady(heroId));
			transformHero.FindChild("Text Ready").gameObject.SetActive(HeroStatus.IsUnlocked(heroId) && HeroStatus.IsCooldownReady(heroId));
		}
	}

	void UpdateTeamCooldown () {
		for (int i=1; i<Hero.TotalHeroes; i++) {
			Hero.Id heroId = (Hero.Id)i;
			// Only heroes whose timer is visible are touched. Once a cooldown ends, the full
			// redraw hides that timer, so the hero drops out of later ticks.
			if (textCooldownList[i].gameObject.activeSelf) {
				if (!HeroStatus.IsCooldownReady(heroId)) {
					// Shows the first 8 characters of the remaining cooldown's string form.
					textCooldownList[i].text = HeroStatus.GetCooldownLeft(heroId).ToString().Substring(0, 8);
				} else {
					DisplayTeamStatus();
				}
			}
		}
	}

//----------------------------------------------------------------------
// Window handling
//----------------------------------------------------------------------

	void OpenWindow (WindowId windowId) {
		// Asking for the window that is already open does nothing, which also keeps its listeners
		// from being added twice.
		if (this.windowId != windowId) {
			// Only one window is open at a time, so the previous one is closed first and its
			// listeners are removed.
			if (currentWindow != null && currentWindow.activeSelf) {
				CloseWindow();
			}
			overlay.SetActive(true);
			this.windowId = windowId;
			currentWindow = windowList[(int)windowId];
			currentWindow.GetComponent<WindowTween>().Show();
			// Listeners added here are removed in CloseWindow for the same windowId. If that
			// pairing broke, repeated opens would stack duplicate handlers.
			currentWindow.transform.FindChild("Button Close").GetComponent<Button>().onClick.AddListener(OnClickCloseWindow);
			if (windowId == WindowId.Settings) {
				currentWindow.transform.FindChild("Button Confirm").GetComponent<Button>().onClick.AddListener(OnClickCloseWindow);
				currentWindow.transform.FindChild("Button Title").GetComponent<Button>().onClick.AddListener(OnClickTitle);
			} else if (windowId == WindowId.NewHero) {
				// Image frames count from 0 while hero ids start at 1, so hero id 2 shows frame 1.
				currentWindow.transform.Find("Content/Image").GetComponent<MultiImage>().index = (int)unlockedHero-1;
				currentWindow.transform.Find("Content/Text Title").GetComponent<Text>().text = HeroStatus.GetName(unlockedHero);
				currentWindow.transform.Find("Content/Text Description").GetComponent<Text>().text = HeroStatus.GetDescription(unlockedHero);
			} else if (windowId == WindowId.Rating) {
				currentWindow.transform.FindChild("Button Yes").GetComponent<Button>().onClick.AddListener(OnClickRate);
			}
		}
	}

	void OnClickCloseWindow () {
		CloseWindow();
		Audio.PlaySfx("sfx click");
	}

	void CloseWindow () {
		// Relies on windowId still naming the closing window, so windowId is reset only after the
		// listeners are removed.
		if (windowId == WindowId.Settings) {
			currentWindow.transform.FindChild("Button Confirm").GetComponent<Button>().onClick.RemoveListener(OnClickCloseWindow);
			currentWindow.transform.FindChild("Button Title").GetComponent<Button>().onClick.RemoveListener(OnClickTitle);
		} else if (windowId == WindowId.Rating) {
			currentWindow.transform.FindChild("Button Yes").GetComponent<Button>().onClick.RemoveListener(OnClickRate);
		}
		currentWindow.transform.FindChild("Button Close").GetComponent<Button>().onClick.RemoveListener(OnClickCloseWindow);
		// The window is hidden but not destroyed, because windowList keeps it for reuse.
		currentWindow.GetComponent<WindowTween>().Hide(destroy:false);
		overlay.SetActive(false);
		windowId = WindowId.None;
		// Notification badges are recomputed every time a window closes.
		CheckNotifications();
		// CheckTutorialCompletion must come first. Finishing the team step re-enables every button
		// except Team, and CheckTutorial then disables all but Upgrades for the next step. The
		// reverse order would leave Shop and the others enabled during the upgrades step.
		CheckTutorialCompletion();
		CheckTutorial();
	}

//----------------------------------------------------------------------
// Login related methods
//----------------------------------------------------------------------

	void CheckHeroUnlocking () {
		// Unlocks at most one hero per call: the first locked hero whose unlocking stage is open.
		// That hero is shown in the NewHero window, and any other eligible heroes wait until this
		// check runs again.
		for (int i=1; i<Hero.TotalHeroes; i++) {
			Hero.Id heroId = (Hero.Id)i;
			if (!HeroStatus.IsUnlocked(heroId) && Stage.IsUnlocked(HeroStatus.GetUnlockingStage(heroId))) {
				// Must be set before OpenWindow, which reads it.
				unlockedHero = heroId;
				HeroStatus.Unlock(heroId);
				// Only these two heroes submit an unlock achievement.
				if (heroId == Hero.Id.Sniper) {
					Achievement.Submit(0, Achievement.Type.Unlock, 1);
				} else if (heroId == Hero.Id.Rocketeer) {
					Achievement.Submit(1, Achievement.Type.Unlock, 1);
				}
				OpenWindow(WindowId.NewHero);
				DisplayTeamStatus();
				Data.Save();
				Audio.PlaySfx("sfx window page");
				break;
			}
		}
	}

	void CheckGameCompletion () {
		// Fires only when no window is open and every stage is unlocked. The saved flag keeps it
		// from showing again.
		if (windowId == WindowId.None && !Data.completionIntroduced && Stage.GetUnlockedCount() == Stage.TotalStages) {
			OpenWindow(WindowId.Completion);
			Data.completionIntroduced = true;
			Data.Save();
		}
	}

	void CheckRatingPopup () {
		// Shows once, after at least five stages are cleared, and only if no window is open.
		if (windowId == WindowId.None && !Data.ratingIntroduced && Stage.GetClearedCount() >= 5) {
			OpenWindow(WindowId.Rating);
			Data.ratingIntroduced = true;
			Data.Save();
		}
	}

//----------------------------------------------------------------------
// Notification methods
//----------------------------------------------------------------------

	void CheckNotifications () {
		// Each navigation button's Notification child is shown when its check returns true.
		navigation.FindChild("Button Team").FindChild("Notification").gameObject.SetActive(CheckTeamNotification());
		navigation.FindChild("Button Upgrades").FindChild("Notification").gameObject.SetActive(CheckUpgradesNotification());
		navigation.FindChild("Button Achievements").FindChild("Notification").gameObject.SetActive(CheckAchievementsNotification());
	}

	bool CheckTeamNotification () {
		// Returns true as soon as any unlocked hero has a status below max whose cost fits the
		// current gold.
		for (int i=0; i<Hero.TotalHeroes; i++) {
			Hero.Id heroId = (Hero.Id)i;
			if (HeroStatus.IsUnlocked(heroId)) {
				for (int j=0; j<HeroStatus.TotalStatus; j++) {
					HeroStatus.Status status = (HeroStatus.Status)j;
					if (!HeroStatus.IsMaxLevel(heroId, status) && HeroStatus.GetStatusCost(heroId, status)<=Data.GetGold()) {
						return true;
					}
				}
			}
		}
		return false;
	}

	bool CheckUpgradesNotification () {
		for (int i=(int)UpgradeTree.Branch.Gold; i<=(int)UpgradeTree.Branch.Ability3; i++) {
			UpgradeTree.Branch branch = (UpgradeTree.Branch)i;
			// IsMaxLevel is checked first, so GetLevel+1 never goes past MaxLevel. For example, a
			// branch at level 2 compares the level-3 cost with gems.
			if (!UpgradeTree.IsMaxLevel(branch) && UpgradeTree.GetCost(branch, UpgradeTree.GetLevel(branch)+1)<=Data.GetGem()) {
				return true;
			}
		}
		return false;
	}

	bool CheckAchievementsNotification () {
		return Achievement.HasUnclaimed();
	}

//----------------------------------------------------------------------
// Button events
//----------------------------------------------------------------------

	void OnClickTeam () {
		OpenWindow(WindowId.Team);
		Audio.PlaySfx("sfx click");
	}

	void OnClickUpgrades () {
		OpenWindow(WindowId.Upgrades);
		Audio.PlaySfx("sfx click");
	}

	void OnClickShop () {
		OpenWindow(WindowId.Shop);
		Audio.PlaySfx("sfx click");
	}

	void OnClickJournal () {
		OpenWindow(WindowId.Journal);
		Audio.PlaySfx("sfx click");
	}

	void OnClickAchievements () {
		OpenWindow(WindowId.Achievements);
		Audio.PlaySfx("sfx click");
	}

	void OnClickSettings () {
		OpenWindow(WindowId.Settings);
		Audio.PlaySfx("sfx click");
	}

	void OnClickAddGold () {
		// The add-gold button opens the same Shop window as the navigation button.
		OpenWindow(WindowId.Shop);
		Audio.PlaySfx("sfx click");
	}

	void OnClickStage () {
		// The clicked object is a badge whose parent is the stage transform named "Stage N" in
		// Start. The number is recovered from that name, so renaming the stage objects breaks
		// stage selection.
		string stageName = EventSystem.current.currentSelectedGameObject.transform.parent.name;
		Stage.Select(int.Parse(GlobalServices.Substring(stageName, "Stage ")));
		// The stage is selected before its info window opens.
		OpenWindow(WindowId.StageInfo);
		Audio.PlaySfx("sfx click 2");
	}

	void OnClickTitle () {
		// Drops its own listener first, so further clicks during the transition cannot start a
		// second one.
		currentWindow.transform.FindChild("Button Title").GetComponent<Button>().onClick.RemoveListener(OnClickTitle);
		AddTransition(LoadTitle);
		Audio.PlaySfx("sfx click");
	}

	void OnClickRate () {
		// Opens the store page for Android, or the iOS page on any other platform, then closes the
		// window, which also removes its listeners.
		if (Application.platform == RuntimePlatform.Android) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=ANDROID_APP_ID_PLACEHOLDER");
		} else {
			Application.OpenURL("https://itunes.apple.com/app/idIOS_APP_ID_PLACEHOLDER");
		}
		CloseWindow();
	}

//----------------------------------------------------------------------
// Tutorial
//----------------------------------------------------------------------

	void CheckTutorial () {
		// The two tutorial steps run in order. Until the team step is done, every stage badge and
		// every button but Team is disabled. After that, until the upgrades step is done,
		// everything but Upgrades is disabled.
		if (!Data.tutorialTeamIntroduced) {
			for (int i=1; i<=Stage.TotalStages; i++) {
				transformStageList[i].FindChild("Badge").GetComponent<Button>().enabled = false;
			}
			tutorialTeam.gameObject.SetActive(true);
			tutorialTeam.GetComponent<TutorialTween>().Show();
			buttonUpgrades.enabled = buttonShop.enabled = buttonJournal.enabled = buttonAchievements.enabled = buttonSettings.enabled = buttonAddGold.enabled = false;
		} else if (!Data.tutorialUpgradeIntroduced) {
			for (int i=1; i<=Stage.TotalStages; i++) {
				transformStageList[i].FindChild("Badge").GetComponent<Button>().enabled = false;
			}
			tutorialUpgrades.gameObject.SetActive(true);
			tutorialUpgrades.GetComponent<TutorialTween>().Show();
			buttonTeam.enabled = buttonShop.enabled = buttonJournal.enabled = buttonAchievements.enabled = buttonSettings.enabled = buttonAddGold.enabled = false;
		}
	}

	void CheckTutorialCompletion () {
		// Undoes CheckTutorial for each finished step. Destroyed tutorial objects compare equal to
		// null in Unity, so a later call does not destroy them again.
		if (Data.tutorialTeamIntroduced) {
			for (int i=1; i<=Stage.TotalStages; i++) {
				transformStageList[i].FindChild("Badge").GetComponent<Button>().enabled = true;
			}
			if (tutorialTeam != null) {
				Destroy(tutorialTeam);
			}
			buttonUpgrades.enabled = buttonShop.enabled = buttonJournal.enabled = buttonAchievements.enabled = buttonSettings.enabled = buttonAddGold.enabled = true;
		}
		if (Data.tutorialUpgradeIntroduced) {
			for (int i=1; i<=Stage.TotalStages; i++) {
				transformStageList[i].FindChild("Badge").GetComponent<Button>().enabled = true;
			}
			if (tutorialUpgrades != null) {
				Destroy(tutorialUpgrades);
			}
			buttonTeam.enabled = buttonShop.enabled = buttonJournal.enabled = buttonAchievements.enabled = buttonSettings.enabled = buttonAddGold.enabled = true;
		}
	}

//----------------------------------------------------------------------
// Other methods
//----------------------------------------------------------------------

	void AddTransition (Action callback) {
		GameObject transition = Instantiate(transitionPrefab);
		// The callback runs when the transition raises onTrigger; here that is LoadTitle.
		transition.GetComponent<Transition>().onTrigger += callback;
		Audio.PlaySfx("sfx transition", true);
	}

	void LoadTitle () {
		// Fades the music out as the Title scene loads.
		Audio.FadeBgm(Bgm.FadeType.Out, 0.5f);
		SceneManager.LoadScene("Title");
	}

	void OnClickCheat () {
		// While the cheat sheet is hidden, the fifth click shows it and resets the count. A click
		// while it is shown hides it and redraws the map and team status.
		if (cheatSheet.activeSelf) {
			cheatSheet.SetActive(false);
			DisplayStage();
			DisplayTeamStatus();
		} else {
			++cheatClick;
			if (cheatClick >= 5) {
				cheatClick = 0;
				cheatSheet.SetActive(true);
			}
		}
	}
}
