/*
 * Holds the player's progress in static fields and drives saving for the other progress classes.
 * New, Load and Save each walk the same set of modules in the same order. Save writes the
 * data_saved flag that HasSavedData checks, then calls PlayerPrefs.Save. Gold changes go through
 * SetGold, which reports the old and new values. Gem changes report the earned total from
 * GetUnlockedGem, not the spendable count.
 */
using UnityEngine;
using System;

public class Data
{
	public const int StartGold = 200;
	public const int StartGem = 1;
	public const int ExtraGoldPercentage = 50;

	/// <summary>
	/// Neither balance is bounded here. SpendGold and UseGem subtract without checking, so callers
	/// must check the balance first.
	/// </summary>
	static private int gold;
	static private int gem;

	//Tutorials and pop-ups
	static public bool tutorialTeamIntroduced;
	static public bool tutorialUpgradeIntroduced;
	static public bool tutorialHeroAssignmentIntroduced;
	static public bool tutorialShootIntroduced;
	static public bool objectiveIntroduced;
	static public bool completionIntroduced;
	static public bool ratingIntroduced;

	static public event Action<int, int> onGoldChange;
	static public event Action<int> onGemChange;

	static public bool HasSavedData()
	{
		return PlayerPrefsX.GetBool("data_saved");
	}

	static public void New()
	{
		gold = StartGold;
		gem = StartGem;
		tutorialTeamIntroduced = false;
		tutorialUpgradeIntroduced = false;
		tutorialHeroAssignmentIntroduced = false;
		tutorialShootIntroduced = false;
		objectiveIntroduced = false;
		completionIntroduced = false;
		ratingIntroduced = false;
		HeroStatus.New();
		UpgradeTree.New();
		Item.New();
		GoldPack.New();
		EnemyStatus.New();
		RefugeeStatus.New();
		Stage.New();
		Achievement.New();
		Ability.New();
	}

	static public void Load()
	{
		// Load reads each key without checking that it exists, so callers should check
		// HasSavedData before calling it.
		gold = PlayerPrefsX.GetInt("data_gold");
		gem = PlayerPrefsX.GetInt("data_gem");
		tutorialTeamIntroduced = PlayerPrefsX.GetBool("data_tutorial_team_introduced");
		tutorialUpgradeIntroduced = PlayerPrefsX.GetBool("data_tutorial_upgrade_introduced");
		tutorialHeroAssignmentIntroduced = PlayerPrefsX.GetBool("data_tutorial_hero_assignment_introduced");
		tutorialShootIntroduced = PlayerPrefsX.GetBool("data_tutorial_shoot_introduced");
		objectiveIntroduced = PlayerPrefsX.GetBool("data_objective_introduced");
		completionIntroduced = PlayerPrefsX.GetBool("data_completion_introduced");
		ratingIntroduced = PlayerPrefsX.GetBool("data_rating_introduced");
		HeroStatus.Load();
		UpgradeTree.Load();
		Item.Load();
		GoldPack.Load();
		EnemyStatus.Load();
		RefugeeStatus.Load();
		Stage.Load();
		Achievement.Load();
		Ability.Load();
	}

	static public void Save()
	{
		PlayerPrefsX.SetInt("data_gold", gold);
		PlayerPrefsX.SetInt("data_gem", gem);
		PlayerPrefsX.SetBool("data_tutorial_team_introduced", tutorialTeamIntroduced);
		PlayerPrefsX.SetBool("data_tutorial_upgrade_introduced", tutorialUpgradeIntroduced);
		PlayerPrefsX.SetBool("data_tutorial_hero_assignment_introduced", tutorialHeroAssignmentIntroduced);
		PlayerPrefsX.SetBool("data_tutorial_shoot_introduced", tutorialShootIntroduced);
		PlayerPrefsX.SetBool("data_objective_introduced", objectiveIntroduced);
		PlayerPrefsX.SetBool("data_completion_introduced", completionIntroduced);
		PlayerPrefsX.SetBool("data_rating_introduced", ratingIntroduced);
		HeroStatus.Save();
		UpgradeTree.Save();
		Item.Save();
		GoldPack.Save();
		EnemyStatus.Save();
		RefugeeStatus.Save();
		Stage.Save();
		Achievement.Save();
		Ability.Save();
		// Set only after every module has saved, so HasSavedData turns true only once a full save
		// has been written.
		PlayerPrefsX.SetBool("data_saved", true);
		PlayerPrefs.Save();
	}

	//Gold
	static public int GetGold()
	{
		return gold;
	}

	static public void AddGold(int value)
	{
		SetGold(gold + value);
	}

	static public void SpendGold(int value)
	{
		SetGold(gold - value);
	}

	static private void SetGold(int value)
	{
		var previous = gold;
		gold = value;
		if(onGoldChange != null)
		{
			onGoldChange(previous, gold);
		}
	}

	static public int GetExtraGoldPercentage()
	{
		return ExtraGoldPercentage;
	}

	//Gem: spendable gems; the earned total comes from cleared stages and claimed achievements
	static public int GetGem()
	{
		return gem;
	}

	static public int GetUnlockedGem()
	{
		return Stage.GetTotalGem() + Achievement.GetClaimedReward();
	}

	static public void AddGem(int value)
	{
		gem += value;
		OnGemChange();
	}

	static public void UseGem(int value)
	{
		gem -= value;
		OnGemChange();
	}

	//Resets the upgrade tree and gives back the gems spent on it
	static public void Reset()
	{
		// Refunds the cost of every level bought on each branch. For example, a branch at level 3
		// returns GetCost for levels 1, 2 and 3 before the tree is reset.
		for(var branch=0;branch<UpgradeTree.TotalBranches;branch++)
		{
			var level = UpgradeTree.GetLevel((UpgradeTree.Branch)branch);
			for(var lvl=1;lvl<=level;lvl++)
			{
				gem += UpgradeTree.GetCost((UpgradeTree.Branch)branch, lvl);
			}
		}
		UpgradeTree.Reset();
		OnGemChange();
	}

	static private void OnGemChange()
	{
		if(onGemChange != null)
		{
			// Listeners get the earned total from stages and achievements, which does not read the
			// spendable gem field.
			onGemChange(GetUnlockedGem());
		}
	}
}
