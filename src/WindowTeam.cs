using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using OmniataSDK;

public class WindowTeam : MonoBehaviour
{
	[SerializeField] private GameObject tutorial;

	private Hero.Id selectedHeroId;
	private HeroStatus.Status selectedStatusId;
	private Transform[] transformHeroList;
	private Transform[] transformUpgradeList;

	#region Monobehaviour.

	private void Awake ()
	{
		transformHeroList = new Transform[Hero.TotalHeroes];

		for (int i = 0; i < Hero.TotalHeroes; ++i)
		{
			Hero.Id heroId = (Hero.Id) i;
			transformHeroList [i] = transform.FindChild ("Hero Selection").FindChild ("Hero " + i);
			transformHeroList [i].FindChild ("Locked").gameObject.SetActive (!HeroStatus.IsUnlocked (heroId));
		}

		transformUpgradeList = new Transform[HeroStatus.TotalStatus];

		for (int i = 0; i < HeroStatus.TotalStatus; ++i)
		{
			transformUpgradeList [i] = transform.Find ("Upgrades Display/Status/Status Upgrade " + i + "/Icon");
		}
	}

	private void OnEnable ()
	{
		for (int i = 0; i < Hero.TotalHeroes; ++i)
		{
			transformHeroList [i].FindChild ("Locked").gameObject.SetActive (!HeroStatus.IsUnlocked ((Hero.Id) i));

			if (HeroStatus.IsUnlocked ((Hero.Id) i))
			{
				transformHeroList [i].GetComponent<Button> ().onClick.AddListener (OnClickHero);
			}
		}
		
		for (int i = 0; i < HeroStatus.TotalStatus; ++i)
		{
			transformUpgradeList[i].GetComponent<Button>().onClick.AddListener (OnClickStatus);
		}

		transform.Find ("Upgrades Display/Details/Button Upgrade").GetComponent<Button> ().onClick.AddListener (OnClickUpgrade);

		SelectHero (Hero.Id.Gunner);

		CheckTutorial ();
	}

	private void OnDisable ()
	{
		for (int i = 0; i < Hero.TotalHeroes; ++i)
		{
			transformHeroList [i].GetComponent<Button> ().onClick.RemoveListener (OnClickHero);
		}
		
		for (int i = 0; i < HeroStatus.TotalStatus; ++i)
		{
			transformUpgradeList[i].GetComponent<Button>().onClick.RemoveListener (OnClickStatus);
		}
		
		transform.Find ("Upgrades Display/Details/Button Upgrade").GetComponent<Button> ().onClick.RemoveListener (OnClickUpgrade);
	}

	#endregion

	#region Private methods.

	// Hero selection.
	private void SelectHero (Hero.Id heroId)
	{
		selectedHeroId = heroId;

		for (int i = 0; i < Hero.TotalHeroes; ++i)
		{
			transformHeroList[i].FindChild ("Selection").gameObject.SetActive (i == (int) selectedHeroId);
		}

		ShowStatus ();
		SelectUpgrade (HeroStatus.Status.Damage);
	}

	private void ShowStatus ()
	{
		Transform statusDisplay = transform.FindChild ("Status Display");
		statusDisplay.FindChild ("Image").GetComponent<MultiImage> ().index = (int)selectedHeroId;
		statusDisplay.FindChild ("Text Name").GetComponent<Text> ().text = HeroStatus.GetName (selectedHeroId).ToUpper ();
		
		float damage = HeroStatus.GetStatusValue (selectedHeroId, HeroStatus.Status.Damage);
		statusDisplay.Find ("Status/Damage/Text Value").GetComponent<Text> ().text =
			((int)(damage * 0.8f)).ToString () + "-" + ((int)(damage * 1.2f)).ToString ();
		statusDisplay.Find ("Status/Firing Speed/Text Value").GetComponent<Text> ().text = HeroStatus.GetStatusValue (selectedHeroId, HeroStatus.Status.FiringSpeed) + " sec";
		statusDisplay.Find ("Status/Reload Speed/Text Value").GetComponent<Text> ().text = HeroStatus.GetStatusValue (selectedHeroId, HeroStatus.Status.ReloadSpeed) + " sec";
		statusDisplay.Find ("Status/Ammo Capacity/Text Value").GetComponent<Text> ().text = HeroStatus.GetStatusValue (selectedHeroId, HeroStatus.Status.AmmoCapacity).ToString ();
		statusDisplay.Find ("Status/Skill/Text Value").GetComponent<Text> ().text =
			HeroStatus.GetStatusValue (selectedHeroId, HeroStatus.Status.Skill) + " (" + 
			HeroStatus.GetStatusValue (selectedHeroId, HeroStatus.Status.SkillChance) + "%)";

		string skill = string.Empty;
		switch (selectedHeroId)
		{
		   case Hero.Id.Gunner: skill = "Ministun"; break;
		   case Hero.Id.Sniper: skill = "Piercing Shot"; break;
		   case Hero.Id.Rocketeer: skill = "Multi Shot"; break;
		}
		statusDisplay.Find ("Status/Skill/Text").GetComponent<Text> ().text = skill;

		Transform upgradesDisplay = transform.FindChild ("Upgrades Display");
		for (int i = 0; i < HeroStatus.TotalStatus; ++i)
		{
			HeroStatus.Status statusId = (HeroStatus.Status) i;
			Transform status = upgradesDisplay.Find ("Status/Status Upgrade " + i);

			status.FindChild ("Icon").GetComponent<MultiImage> ().index = (int)selectedHeroId * HeroStatus.TotalStatus + i;
			for (int j = 1; j <= HeroStatus.MaxLevel; ++j)
			{
				status.Find ("Bars/Bar " + j).GetComponent<MultiImage> ().index = (HeroStatus.GetLevel(selectedHeroId, statusId) < j)? 0 : 1;
			}

			status.FindChild ("Notification").gameObject.SetActive (!HeroStatus.IsMaxLevel(selectedHeroId, statusId) &&
			                                                        !(HeroStatus.GetStatusCost(selectedHeroId, statusId) > Data.GetGold()));
		}
	}

	// Status display.
	private void SelectUpgrade (HeroStatus.Status statusId)
	{
		selectedStatusId = statusId;

		for (int i = 0; i < HeroStatus.TotalStatus; ++i)
		{
			transformUpgradeList[i].FindChild ("Selection").gameObject.SetActive (i == (int) selectedStatusId);
		}

		ShowUpgradeDetails ();
	}

	private void ShowUpgradeDetails ()
	{
		Transform upgradeDetails = transform.Find ("Upgrades Display/Details");

		upgradeDetails.FindChild ("Icon").GetComponent<MultiImage> ().index = (int)selectedHeroId * HeroStatus.TotalStatus + (int)selectedStatusId;
		upgradeDetails.FindChild ("Text Title").GetComponent<Text> ().text = HeroStatus.GetStatusTitle (selectedHeroId, selectedStatusId);
		upgradeDetails.FindChild ("Text Description").GetComponent<Text> ().text = HeroStatus.GetStatusDescription (selectedHeroId, selectedStatusId);

		Transform costDisplay = upgradeDetails.FindChild ("Cost Display");
		Transform upgradeButton = upgradeDetails.FindChild ("Button Upgrade");

		if (!HeroStatus.IsMaxLevel (selectedHeroId, selectedStatusId))
		{
			costDisplay.gameObject.SetActive (true);
			upgradeButton.gameObject.SetActive (true);

			int cost = HeroStatus.GetStatusCost (selectedHeroId, selectedStatusId);
			costDisplay.FindChild ("Text").GetComponent<Text> ().text = GlobalServices.ToCurrencyFormat (cost);
			upgradeButton.GetComponent<Button> ().interactable = (cost > Data.GetGold ()) ? false : true;
		}
		else
		{
			costDisplay.gameObject.SetActive (false);
			upgradeButton.gameObject.SetActive (false);
		}
	}

	// UI events.
	private void OnClickHero ()
	{
		string tag = EventSystem.current.currentSelectedGameObject.transform.name;
		tag = GlobalServices.Substring (tag, "Hero ");
		Hero.Id heroId = (Hero.Id) (int.Parse (tag));
		SelectHero (heroId);
		
		Audio.PlaySfx ("sfx click", false);
	}

	private void OnClickStatus ()
	{
		string tag =  EventSystem.current.currentSelectedGameObject.transform.parent.name;
		string nameStatusId = GlobalServices.Substring (tag, "Button Upgrade ");
		SelectUpgrade ((HeroStatus.Status)(int.Parse (nameStatusId)));

		Audio.PlaySfx ("sfx click 2", false);
	}

	private void OnClickUpgrade ()
	{
		int cost = HeroStatus.GetStatusCost(selectedHeroId, selectedStatusId);
		HeroStatus.LevelUp (selectedHeroId, selectedStatusId);
		Data.SpendGold (cost);

		ShowStatus ();
		ShowUpgradeDetails ();
		
		Audio.PlaySfx ("sfx upgrade hero", false);

		// Achievement.
		if (selectedHeroId == Hero.Id.Gunner) // Only for gunner.
		{
			bool completed = true;
			for (int i = 0; i < HeroStatus.TotalStatus; ++i)
			{
				if (!HeroStatus.IsMaxLevel (selectedHeroId, (HeroStatus.Status) i))
				{
					completed = false;
				}
			}

			if (completed)
			{
				Achievement.Submit (23, Achievement.Type.Unlock, 1);
			}
		}

		CheckTutorialCompletion ();

		// Analytics.
		string eventName = "char_upgrade";		
		Dictionary<string, string> bundle = new Dictionary<string, string>();
		bundle.Add ("char", selectedHeroId.ToString().ToLower());
		bundle.Add ("status", selectedStatusId.ToString().ToLower());
		bundle.Add ("level", HeroStatus.GetLevel (selectedHeroId, selectedStatusId).ToString());
		Omniata.Instance.TrackOm (eventName, bundle);

		Data.Save ();
	}

	// Tutorial.
	private void CheckTutorial ()
	{
		if (!Data.tutorialTeamIntroduced)
		{
			for (int i = 0; i < Hero.TotalHeroes; ++i)
			{
				transformHeroList[i].GetComponent<Button> ().enabled = false;
			}

			for (int i = 0; i < HeroStatus.TotalStatus; ++i)
			{
				transformUpgradeList[i].GetComponent<Button>().enabled = false;
			}
			
			transform.FindChild ("Button Close").GetComponent<Button> ().enabled = false;
			tutorial.SetActive (true);
			tutorial.GetComponent<TutorialTween> ().Show (0, -1);
		}
	}

	private void CheckTutorialCompletion ()
	{
		if (!Data.tutorialTeamIntroduced)
		{
			for (int i = 0; i < Hero.TotalHeroes; ++i)
			{
				transformHeroList[i].GetComponent<Button> ().enabled = true;
			}
			
			for (int i = 0; i < HeroStatus.TotalStatus; ++i)
			{
				transformUpgradeList[i].GetComponent<Button>().enabled = true;
			}
			
			transform.FindChild ("Button Close").GetComponent<Button> ().enabled = true;
			tutorial.GetComponent<TutorialTween> ().Hide ();
			Data.tutorialTeamIntroduced = true;
		}
	}

	#endregion
}
