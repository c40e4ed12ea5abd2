using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class WindowStageInfo : MonoBehaviour
{
	[SerializeField] private GameObject transitionPrefab;
	[SerializeField] private GameObject windowSkip;
	[SerializeField] private GameObject tutorial;
	[SerializeField] private GameObject overlay;

	private Transform teamStatus;
	private Transform[] transformCooldownList;

	private Hero.Id selectedHeroId;
	private bool adsReady;

	#region Monobehaviour.

	private void Awake ()
	{
		teamStatus = transform.FindChild ("Team Status");
		transformCooldownList = new Transform[Hero.TotalHeroes];

		for (int i = 0; i < Hero.TotalHeroes; ++i)
		{
			Hero.Id heroId = (Hero.Id) i;
			Transform item = teamStatus.FindChild ("Hero " + i);
			if (HeroStatus.IsUnlocked (heroId))
			{
				item.FindChild ("Text Name").GetComponent<Text> ().text = HeroStatus.GetName (heroId);
			}
			else
			{
				item.FindChild ("Text Name").GetComponent<Text> ().text = "???";
			}
			if (i != 0)
			{
				transformCooldownList [i] = item.FindChild ("Cooldown Display");
			}
		}
	}

	private void OnEnable ()
	{
		int selectedStage = Stage.GetSelectedStage ();

		// Details.
		Transform details = transform.FindChild ("Details");
		details.FindChild ("Text Caption").GetComponent<Text> ().text = Stage.GetCaption (selectedStage).ToUpper ();
		details.FindChild ("Text Description").GetComponent<Text> ().text = Stage.GetDescription (selectedStage);

		if (!Stage.IsSurvival ())
		{
			details.FindChild ("Text Stage").GetComponent<Text> ().text = Stage.GetSelectedStage ().ToString ();
			details.FindChild ("Difficulty").gameObject.SetActive (true);
			details.FindChild ("Longest Wave").gameObject.SetActive (false);
			details.FindChild ("Text Survival").gameObject.SetActive (false);

			int difficulty = (selectedStage-1) / 3 + 1;
			for (int i = 1; i <= 10; ++i)
			{
				details.Find ("Difficulty/Stars/Star " + i).GetComponent<MultiImage> ().index = (i > difficulty) ? 0 : 1;
			}

			if (!Stage.IsFinal ())
			{
				details.FindChild ("Background").GetComponent<MultiImage> ().index = 0;
				details.FindChild ("Text Stage").gameObject.SetActive (true);
				details.FindChild ("Gems").gameObject.SetActive (true);
				details.FindChild ("Text Boss").gameObject.SetActive (false);
				int numGemsAcquired = Stage.GetGemAcquired (selectedStage);
				for (int i = 1; i <= Stage.MaxGem; ++i)
				{
					details.Find ("Gems/Gem " + i).GetComponent<MultiImage> ().index = (i > numGemsAcquired) ? 0 : 1;
				}
			}
			else
			{
				details.FindChild ("Background").GetComponent<MultiImage> ().index = 1;
				details.FindChild ("Text Stage").gameObject.SetActive (false);
				details.FindChild ("Gems").gameObject.SetActive (false);
				details.FindChild ("Text Boss").gameObject.SetActive (true);
			}
		}
		else
		{
			details.FindChild ("Background").GetComponent<MultiImage> ().index = 2;
			details.FindChild ("Text Stage").gameObject.SetActive (false);
			details.FindChild ("Difficulty").gameObject.SetActive (false);
			details.FindChild ("Longest Wave").gameObject.SetActive (true);
			details.FindChild ("Gems").gameObject.SetActive (false);
			details.FindChild ("Text Boss").gameObject.SetActive (false);
			details.FindChild ("Text Survival").gameObject.SetActive (true);
			details.Find ("Longest Wave/Text").GetComponent<Text> ().text = Stage.GetSurvivalLongestWave ().ToString ();
		}

		// Team Status.
		for (int i = 1; i < Hero.TotalHeroes; ++i)
		{
			Transform item = teamStatus.FindChild ("Hero " + i);
			item.FindChild ("Button Assign").GetComponent<Button> ().onClick.AddListener (OnClickAssign);
			item.FindChild ("Button Remove").GetComponent<Button> ().onClick.AddListener (OnClickRemove);
			item.FindChild ("Button Skip").GetComponent<Button> ().onClick.AddListener (OnClickSkipCooldown);
		}
		transform.FindChild ("Button Engage").GetComponent<Button> ().onClick.AddListener (OnClickEngage);
		InvokeRepeating ("UpdateTeamCooldown", 0f, 1f);

		DisplayTeamStatus ();

		CheckTutorial ();
	}

	private void OnDisable ()
	{
		for (int i = 1; i < Hero.TotalHeroes; ++i)
		{
			Transform item = teamStatus.FindChild ("Hero " + i);
			item.FindChild ("Button Assign").GetComponent<Button> ().onClick.RemoveListener (OnClickAssign);
			item.FindChild ("Button Remove").GetComponent<Button> ().onClick.RemoveListener (OnClickRemove);
			item.FindChild ("Button Skip").GetComponent<Button> ().onClick.RemoveListener (OnClickSkipCooldown);
		}
		transform.FindChild ("Button Engage").GetComponent<Button> ().onClick.RemoveListener (OnClickEngage);
		CancelInvoke ("UpdateTeamCooldown");
	}

	#endregion

	#region Private methods.

	// Team status.
	private void DisplayTeamStatus ()
	{
		adsReady = Heyzap.HZIncentivizedAd.IsAvailable ();

		for (int i = 1; i < Hero.TotalHeroes; ++i)
		{
			Hero.Id heroId = (Hero.Id) i;
			Transform item = teamStatus.FindChild ("Hero " + i);

			item.FindChild ("Icon").GetComponent<Button> ().interactable = HeroStatus.IsAssigned (heroId);
			if (HeroStatus.IsUnlocked (heroId))
			{
				item.FindChild ("Locked").gameObject.SetActive (false);
				item.FindChild ("Text Locked").gameObject.SetActive (false);
				item.FindChild ("Text Unlocking Stage").gameObject.SetActive (false);
				item.FindChild ("Ready").gameObject.SetActive (HeroStatus.IsCooldownReady (heroId) && !HeroStatus.IsAssigned (heroId));
				item.FindChild ("Assigned").gameObject.SetActive (HeroStatus.IsAssigned (heroId));
				item.FindChild ("Cooldown Display").gameObject.SetActive (!HeroStatus.IsCooldownReady (heroId));

				if (HeroStatus.IsCooldownReady (heroId))
				{
					item.FindChild ("Button Assign").gameObject.SetActive (!HeroStatus.IsAssigned (heroId));
					item.FindChild ("Button Remove").gameObject.SetActive (HeroStatus.IsAssigned (heroId));
					item.FindChild ("Button Skip").gameObject.SetActive (false);
				}
				else
				{
					item.FindChild ("Button Skip").gameObject.SetActive (true);
					item.FindChild ("Button Assign").gameObject.SetActive (false);
					item.FindChild ("Button Remove").gameObject.SetActive (false);

					if (adsReady || HeroStatus.GetSkipCost (heroId) < Data.GetGold ())
					{
						item.FindChild ("Button Skip").GetComponent<Button> ().interactable = true;
					}
					else
					{
						item.FindChild ("Button Skip").GetComponent<Button> ().interactable = false;
					}
				}
			}
			else
			{
				item.FindChild ("Locked").gameObject.SetActive (true);
				item.FindChild ("Text Locked").gameObject.SetActive (true);
				item.FindChild ("Text Unlocking Stage").gameObject.SetActive (true);
				item.FindChild ("Text Unlocking Stage").GetComponent<Text> ().text = "Clear stage " + HeroStatus.GetUnlockingStage (heroId) + " to unlock.";
				item.FindChild ("Ready").gameObject.SetActive (false);
				item.FindChild ("Assigned").gameObject.SetActive (false);
				item.FindChild ("Cooldown Display").gameObject.SetActive (false);
				item.FindChild ("Button Assign").gameObject.SetActive (false);
				item.FindChild ("Button Remove").gameObject.SetActive (false);
				item.FindChild ("Button Skip").gameObject.SetActive (false);
			}
		}
	}

	private void UpdateTeamCooldown ()
	{
		for (int i = 1; i < Hero.TotalHeroes; ++i)
		{
			Hero.Id heroId = (Hero.Id) i;

			if (transformCooldownList[i].gameObject.activeSelf)
			{
				if (!HeroStatus.IsCooldownReady (heroId))
				{
					transformCooldownList [i].FindChild ("Text").GetComponent<Text> ().text = HeroStatus.GetCooldownLeft (heroId).ToString ().Substring (0, 8);
				}
				else
				{
					DisplayTeamStatus ();
				}
			}
		}
	}

	// Skip cooldown window.
	private void OpenWindowSkip ()
	{
		overlay.SetActive (true);
		GameObject skipAds = windowSkip.transform.FindChild ("Button Ads").gameObject;
		GameObject skipGold = windowSkip.transform.FindChild ("Button Gold").gameObject;
		GameObject skipGoldDisabled = windowSkip.transform.FindChild ("Button Gold Disabled").gameObject;

		windowSkip.GetComponent<WindowTween>().Show (false);
		skipAds.GetComponent<Button>().interactable = adsReady;
		skipAds.GetComponent<Button>().onClick.AddListener (OnClickSkipAds);

		if (HeroStatus.GetSkipCost (selectedHeroId) <= Data.GetGold ())
		{
			skipGold.SetActive (true);
			skipGoldDisabled.SetActive (false);
			skipGold.transform.FindChild ("Text").GetComponent<Text> ().text = GlobalServices.ToCurrencyFormat (HeroStatus.GetSkipCost (selectedHeroId));
			skipGold.GetComponent<Button>().onClick.AddListener (OnClickSkipGold);
		}
		else
		{
			skipGold.SetActive (false);
			skipGoldDisabled.SetActive (true);
			skipGoldDisabled.transform.FindChild ("Text").GetComponent<Text> ().text = GlobalServices.ToCurrencyFormat (HeroStatus.GetSkipCost (selectedHeroId));
		}
		windowSkip.transform.FindChild ("Button Close").GetComponent<Button> ().onClick.AddListener (CloseWindowSkip);
	}

	private void CloseWindowSkip ()
	{
		overlay.gameObject.SetActive (false);

		windowSkip.transform.FindChild ("Button Ads").GetComponent<Button> ().onClick.RemoveListener (OnClickSkipAds);
		windowSkip.transform.FindChild ("Button Gold").GetComponent<Button> ().onClick.RemoveListener (OnClickSkipGold);
		windowSkip.transform.FindChild ("Button Close").GetComponent<Button> ().onClick.RemoveListener (CloseWindowSkip);
		windowSkip.GetComponent<WindowTween>().Hide (false, false);
	}

	private void OnClickEngage ()
	{
		transform.FindChild ("Button Close").GetComponent<Button> ().enabled = false;
		transform.FindChild ("Button Engage").GetComponent<Button> ().enabled = false;
		AddTransition (LoadGame);
		Audio.PlaySfx ("sfx click", false);
	}

	private void OnClickAssign ()
	{
		string tag = EventSystem.current.currentSelectedGameObject.transform.parent.name;
		Hero.Id heroId = (Hero.Id) int.Parse (GlobalServices.Substring (tag, "Hero "));
		HeroStatus.Assign (heroId);
		DisplayTeamStatus ();

		Audio.PlaySfx ("sfx click assign", false);

		CheckTutorialCompletion ();

		Data.Save ();
	}

	private void OnClickRemove ()
	{
		string tag = EventSystem.current.currentSelectedGameObject.transform.parent.name;
		Hero.Id heroId = (Hero.Id) int.Parse (GlobalServices.Substring (tag, "Hero "));
		HeroStatus.Remove (heroId);
		DisplayTeamStatus ();

		Audio.PlaySfx ("sfx click", false);
	}

	private void OnClickCloseWindowSkip ()
	{
		CloseWindowSkip ();

		Audio.PlaySfx ("sfx click", false);
	}

	private void OnClickSkipCooldown ()
	{
		string tag = EventSystem.current.currentSelectedGameObject.transform.parent.name;
		selectedHeroId = (Hero.Id) (int.Parse(GlobalServices.Substring (tag, "Hero ")));
		OpenWindowSkip ();

		Audio.PlaySfx ("sfx click", false);
	}

	private void OnClickSkipAds ()
	{
		if (Heyzap.HZIncentivizedAd.IsAvailable ())
		{
			Heyzap.HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
			{
				if (adState.Equals ("incentivized_result_complete"))
				{
					Audio.Unpause ();
					HeroStatus.SkipCooldown (selectedHeroId);
					CloseWindowSkip ();
				}
				else if (adState.Equals ("hide") || adState.Equals ("failed"))
				{
					Audio.Unpause ();
				}
			};
			Heyzap.HZIncentivizedAd.SetDisplayListener (listener);
			Heyzap.HZIncentivizedAd.Show ();
			Heyzap.HZIncentivizedAd.Fetch ();
			Audio.Pause ();
		}

		Audio.PlaySfx ("sfx click", false);
	}

	private void OnClickSkipGold ()
	{
		Data.SpendGold (HeroStatus.GetSkipCost (selectedHeroId));
		HeroStatus.IncreaseSkipCount ();
		HeroStatus.SkipCooldown (selectedHeroId);
		CloseWindowSkip ();

		Audio.PlaySfx ("sfx click skip gold", false);
	}

	// Tutorial.
	private void CheckTutorial ()
	{
		if (!Data.tutorialHeroAssignmentIntroduced && HeroStatus.IsUnlocked(Hero.Id.Sniper))
		{
			transform.FindChild ("Button Engage").GetComponent<Button> ().enabled = false;
			transform.FindChild ("Button Close").GetComponent<Button> ().enabled = false;
			GameObject.Find ("Button Settings").GetComponent<Button> ().enabled = false;
			tutorial.SetActive (true);
			tutorial.GetComponent<TutorialTween> ().Show (0, -1);
		}
	}

	private void CheckTutorialCompletion ()
	{
		if (!Data.tutorialHeroAssignmentIntroduced)
		{
			transform.FindChild ("Button Engage").GetComponent<Button> ().enabled = true;
			transform.FindChild ("Button Close").GetComponent<Button> ().enabled = true;
			GameObject.Find ("Button Settings").GetComponent<Button> ().enabled = true;
			tutorial.GetComponent<TutorialTween> ().Hide ();
			Data.tutorialHeroAssignmentIntroduced = true;
		}
	}

	// Transition.
	private void AddTransition (System.Action callback)
	{
		GameObject transition = Instantiate (transitionPrefab);
		transition.GetComponent<Transition> ().onTrigger += callback;

		Audio.PlaySfx ("sfx transition", true);
	}

	private void LoadGame ()
	{
		Audio.FadeBgm (Bgm.FadeType.Out, 0.5f);
		SceneManager.LoadScene ("Game");
	}

	#endregion
}
