/*
 * Tests the menu windows through a GameHost that clicks scene paths and returns strings, and it
 * also calls the static save-data classes directly. Saved builds a save by starting on a fresh
 * prefs store, setting the tutorial flags, running the caller's changes and calling Data.Save. The
 * test then starts the game again on that store, so the menu reads only what was saved. Click
 * results are checked by their endings ("disabled", "not interactable") to see a refused control.
 * Find, Index and Active read the scene tree for state that Look's text does not show.
 */
using System;
using UnityEngine;
using Xunit;

// The menu, its windows, the save data and progression.
public class MenuTests
{
	/// <summary>
	/// Window path prefixes; child paths are appended to them.
	/// </summary>
	const string Team = "Canvas/Window Team/", Upgrades = "Canvas/Window Upgrades/", Shop = "Canvas/Window Shop/", Info = "Canvas/Window Stage Info/";

	// A returning player past both tutorials, with what `arrange` adds saved.
	static string Saved(Action arrange)
	{
		string prefs = Play.NewPrefs();
		Play.Start(prefs);
		Data.tutorialTeamIntroduced = Data.tutorialUpgradeIntroduced = true;
		// Runs after Play.Start, so the game's static data is loaded and holds these changes until
		// Data.Save writes them.
		arrange();
		Data.Save();
		return prefs;
	}

	/// <summary>
	/// Clear takes no stage number, so each stage from 1 to last is selected first. Later stages
	/// can then build on the ones before, as stage 2 is only unlocked once stage 1 is cleared.
	/// </summary>
	static void ClearStages(int last, int gem = 1)
	{
		for (int stage = 1; stage <= last; stage++)
		{
			Stage.Select(stage);
			Stage.Clear(gem);
		}
	}

	static Transform Find(string path)
	{
		// Looks up the root by name, then the rest of the path with Transform.Find, which also
		// reaches inactive children. Active can then report false for a hidden window; a
		// GameObject.Find on the full path would find nothing there. For example, "Canvas/Window
		// Rating" becomes root "Canvas" and child "Window Rating".
		return GameObject.Find(path.Split('/')[0]).transform.Find(path.Substring(path.IndexOf('/') + 1));
	}

	static int Index(string path)
	{
		// The MultiImage index of the node; tests compare it with gem counts and star states.
		return Find(path).GetComponent<MultiImage>().index;
	}

	static bool Active(string path)
	{
		// activeInHierarchy is false when the node or any of its parents is inactive.
		return Find(path).gameObject.activeInHierarchy;
	}

	[Fact]
	public void NewPlayerFinishesBothTutorials()
	{
		GameHost host = Play.Start();
		Assert.Contains("\"200\"", host.Look("Canvas/Top Menu/Gold Display"));
		Assert.Contains("\"00 / 120\"", host.Look("Canvas/Top Menu/Gem Display"));
		Assert.Contains("\"00 / 24\"", host.Look("Canvas/Top Menu/Achievement Display"));
		// Shop and stage 1 stay disabled until both tutorials are done.
		Assert.EndsWith("disabled", host.Click("Canvas/Navigation/Button Shop"));
		Assert.EndsWith("disabled", host.Click("Canvas/Map/Path/Stage 1/Badge"));
		host.Click("Canvas/Navigation/Button Team", Team + "Upgrades Display/Details/Button Upgrade", Team + "Button Close");
		host.Wait(0.5f);
		// The Team button becomes disabled once its tutorial is done and the upgrade tutorial
		// comes next.
		Assert.EndsWith("disabled", host.Click("Canvas/Navigation/Button Team"));
		host.Click("Canvas/Navigation/Button Upgrades", Upgrades + "Details/Button Upgrade", Upgrades + "Button Close");
		host.Wait(0.5f);
		Assert.Equal(1, HeroStatus.GetLevel(Hero.Id.Gunner, HeroStatus.Status.Damage));
		Assert.Equal(1, UpgradeTree.GetLevel(UpgradeTree.Branch.Gold));
		// Starting gold was 200, so after the two tutorial upgrades 100 is left and no gem is
		// spent.
		Assert.Equal(100, Data.GetGold());
		Assert.Equal(0, Data.GetGem());
		host.Click("Canvas/Navigation/Button Shop", Shop + "Button Close");
		host.Wait(0.5f);
		host.Click("Canvas/Map/Path/Stage 1/Badge");
		// Stage 2 stays locked, since stage 1 has only been opened, not cleared.
		Assert.EndsWith("not interactable", host.Click("Canvas/Map/Path/Stage 2/Badge"));
	}

	[Fact]
	public void MapShowsBadgesGemsAndTeamStatus()
	{
		string prefs = Saved(() =>
		{
			// Stages 1 and 2 are cleared with 2 gems, then stage 1 again with 3. The best per
			// stage is kept, so the total is 3 + 2 = 5, which shows as "05 / 120".
			ClearStages(2, 2);
			Stage.Select(1);
			Stage.Clear(3);
			HeroStatus.Unlock(Hero.Id.Sniper);
			HeroStatus.ActivateCooldown(Hero.Id.Sniper);
		});
		GameHost host = Play.Start(prefs);
		Assert.Equal(new[] { 3, 2, 1, 0 }, new[] { Index("Canvas/Map/Path/Stage 1/Badge"), Index("Canvas/Map/Path/Stage 2/Badge"), Index("Canvas/Map/Path/Stage 3/Badge"), Index("Canvas/Map/Path/Stage 4/Badge") });
		Assert.False(Active("Canvas/Map/Path/Stage 2/Gem Display/Gem 3"));
		Assert.False(Active("Canvas/Map/Path/Stage 3/Gem Display/Gem 1"));
		Assert.Contains("\"05 / 120\"", host.Look("Canvas/Top Menu/Gem Display"));
		host.Wait(1);
		// Only the first five characters of the TimeSpan text (hours and minutes) are compared, so
		// a second ticking by does not change the result.
		Assert.Contains("\"" + HeroStatus.GetCooldownLeft(Hero.Id.Sniper).ToString().Substring(0, 5), host.Look("Canvas/Team Status/Sniper/Text Time"));
		Assert.Contains("LOCKED", host.Look("Canvas/Team Status/Rocketeer"));
		HeroStatus.SkipCooldown(Hero.Id.Sniper);
		host.Wait(1);
		Assert.Contains("READY", host.Look("Canvas/Team Status/Sniper"));
		Assert.True(Active("Canvas/Navigation/Button Team/Notification"));
	}

	[Fact]
	public void NewHeroWindowOncePerHero()
	{
		string prefs = Saved(() => ClearStages(2));
		GameHost host = Play.Start(prefs);
		host.Wait(1);
		Assert.Contains("\"Sniper\"", host.Look("Canvas/Window New Hero"));
		Assert.Contains("\"01 / 24\"", host.Look("Canvas/Top Menu/Achievement Display"));
		// A second unlock while the first's pop-up is shown: four seconds on, neither is left.
		Achievement.Submit(23, Achievement.Type.Unlock, 1);
		host.Wait(4.5f);
		Assert.DoesNotContain("Window Achievement Unlock", host.Look("Canvas"));
		host.Click("Canvas/Window New Hero/Button Close");
		Assert.True(Active("Canvas/Navigation/Button Achievements/Notification"));
		// A restart on the same save must not show the Sniper window again.
		host = Play.Start(prefs);
		host.Wait(1);
		Assert.False(Active("Canvas/Window New Hero"));
		Assert.True(HeroStatus.IsUnlocked(Hero.Id.Sniper) && Achievement.IsUnlocked(0));
		// Clearing stages 3 and 4 in this process and saving brings the Rocketeer's window on the
		// next start.
		Stage.Select(3);
		Stage.Clear(1);
		Stage.Select(4);
		Stage.Clear(1);
		Data.Save();
		host = Play.Start(prefs);
		host.Wait(1);
		Assert.Contains("\"Rocketeer\"", host.Look("Canvas/Window New Hero"));
	}

	[Fact]
	public void RatingAfterFiveClearedAndCompletionOnceAllUnlocked()
	{
		string prefs = Saved(() =>
		{
			ClearStages(5);
			HeroStatus.Unlock(Hero.Id.Sniper);
			HeroStatus.Unlock(Hero.Id.Rocketeer);
		});
		GameHost host = Play.Start(prefs);
		host.Wait(1);
		Assert.True(Active("Canvas/Window Rating"));
		Assert.False(Active("Canvas/Window Completion"));
		// With all 30 stages cleared, the completion window is shown instead of the rating one;
		// once it is closed, it stays gone after a restart.
		ClearStages(30);
		Data.Save();
		host = Play.Start(prefs);
		host.Wait(1);
		Assert.True(Active("Canvas/Window Completion"));
		Assert.False(Active("Canvas/Window Rating"));
		host.Click("Canvas/Window Completion/Button Close");
		host = Play.Start(prefs);
		host.Wait(1);
		Assert.False(Active("Canvas/Window Completion"));
		host.Click("Canvas/Map/Path/Stage 31/Badge");
	}

	[Fact]
	public void TeamUpgradesWithGoldUpToTheTopLevel()
	{
		string prefs = Saved(() =>
		{
			Data.AddGold(2400);
			HeroStatus.Unlock(Hero.Id.Sniper);
			// Statuses are cycled from 4 down to 0 over 49 level-ups, so status 0 gets 9 of them
			// and the other four get 10. The single click below then brings Damage to 10.
			for (int i = 0; i < 49; i++)
			{
				HeroStatus.LevelUp(Hero.Id.Gunner, (HeroStatus.Status)(4 - i % 5));
			}
		});
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Navigation/Button Team");
		Assert.Contains("\"2,500\"", host.Look(Team + "Upgrades Display/Details/Cost Display"));
		host.Click(Team + "Upgrades Display/Details/Button Upgrade");
		// 200 start gold plus the 2,400 added is 2,600; the 2,500 upgrade leaves 100.
		Assert.Equal(100, Data.GetGold());
		Assert.Equal(10, HeroStatus.GetLevel(Hero.Id.Gunner, HeroStatus.Status.Damage));
		// At the top level, the Upgrade button is hidden rather than disabled.
		Assert.False(Active(Team + "Upgrades Display/Details/Button Upgrade"));
		Assert.True(Achievement.IsUnlocked(23));
		host.Click(Team + "Hero Selection/Hero 1", Team + "Upgrades Display/Status/Status Upgrade 3/Icon");
		Assert.Contains("\"SNIPER\"", host.Look(Team + "Status Display/Text Name"));
		Assert.Contains("\"Ammo Capacity\"", host.Look(Team + "Upgrades Display/Details/Text Title"));
		Assert.EndsWith("not interactable", host.Click(Team + "Upgrades Display/Details/Button Upgrade"));
	}

	[Fact]
	public void UpgradesWithGemsResetGivesThemBackAbilityBranchesLocked()
	{
		string prefs = Saved(() =>
		{
			Data.AddGem(10);
			Ability.Unlock(Ability.Id.Bomb);
		});
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Navigation/Button Upgrades");
		// Tree 4 stays locked, while unlocking Bomb makes tree 3 (Ability1) buyable.
		Assert.EndsWith("not interactable", host.Click(Upgrades + "Upgrades Display/Upgrade Tree 4/Container/Levels/Level 1"));
		host.Click(Upgrades + "Upgrades Display/Upgrade Tree 0/Container/Levels/Level 2");
		Assert.EndsWith("not interactable", host.Click(Upgrades + "Details/Button Upgrade"));
		host.Click(Upgrades + "Upgrades Display/Upgrade Tree 3/Container/Levels/Level 1", Upgrades + "Details/Button Upgrade", Upgrades + "Details/Button Upgrade");
		Assert.Equal(2, UpgradeTree.GetLevel(UpgradeTree.Branch.Ability1));
		Assert.Contains("\"08\"", host.Look(Upgrades + "Details/Text Gem"));
		host.Click(Upgrades + "Details/Button Reset");
		Assert.Equal(11, Data.GetGem());
		Assert.Equal(0, UpgradeTree.GetLevel(UpgradeTree.Branch.Ability1));
	}

	[Fact]
	public void ShopSellsItemsForGoldAndGivesFreeOnesOnCooldown()
	{
		string prefs = Saved(() =>
		{
			ClearStages(2);
			HeroStatus.Unlock(Hero.Id.Sniper);
			// Gold is set so that buying the Robot leaves exactly 1: 200 + (cost - 200 + 1) -
			// cost.
			Data.AddGold(Item.GetCost(Item.Id.Robot) - 200 + 1);
		});
		// Time marks of "0" are written after Saved and before the start, so both free claims are
		// ready.
		PlayerPrefs.SetString("item_free_time_mark", "0");
		PlayerPrefs.SetString("gold_free_time_mark", "0");
		PlayerPrefs.Save();
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Navigation/Button Shop", Shop + "Items Display/Item 3/Button Buy");
		Assert.Equal(1, Item.GetStock(Item.Id.Robot));
		Assert.Equal(1, Data.GetGold());
		Assert.EndsWith("not interactable", host.Click(Shop + "Items Display/Item 1/Button Buy"));
		host.Click(Shop + "Items Display/Item 0/Button Claim");
		host.Wait(0.5f);
		host.Click(Shop + "Window Claim/Button Close");
		// One bought Robot plus one free item of any kind gives a total of 2.
		Assert.Equal(2, Item.GetStock(Item.Id.Heal) + Item.GetStock(Item.Id.Refresh) + Item.GetStock(Item.Id.Robot));
		host.Wait(1.5f);
		Assert.True(Active(Shop + "Items Display/Item 0/Cooldown Display") && !Active(Shop + "Items Display/Item 0/Button Claim"));
		host.Click(Shop + "Gold Packs Display/Gold Pack 0/Button Claim");
		host.Wait(0.5f);
		host.Click(Shop + "Window Claim/Button Close");
		Assert.Equal(1 + GoldPack.GetValue(GoldPack.Id.Free), Data.GetGold());
		Assert.False(GoldPack.IsFreeCooldownReady() || Item.IsFreeCooldownReady());
	}

	[Fact]
	public void JournalShowsIntroducedEnemies()
	{
		string prefs = Saved(() => EnemyStatus.Introduce(Enemy.Id.Flyer));
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Navigation/Button Journal");
		// Enemy 2 was never introduced, so its journal entry cannot be picked.
		Assert.EndsWith("not interactable", host.Click("Canvas/Window Journal/Enemies Display/Enemy 2"));
		int flyer = (int)Enemy.Id.Flyer;
		host.Click("Canvas/Window Journal/Enemies Display/Enemy " + flyer);
		string details = host.Look("Canvas/Window Journal/Details");
		Assert.Contains("\"" + EnemyStatus.GetName(Enemy.Id.Flyer).ToUpper() + "\"", details);
		Assert.Contains("\"" + EnemyStatus.GetStatusValue(Enemy.Id.Flyer, EnemyStatus.Status.Hp) + "\"", details);
		Assert.Contains("\"" + EnemyStatus.GetSpeedCategory(Enemy.Id.Flyer) + "\"", details);
		Assert.Equal(1, Index("Canvas/Window Journal/Picture/Background"));
	}

	[Fact]
	public void AchievementsPagesAndClaimOnce()
	{
		string prefs = Saved(() =>
		{
			Achievement.Submit(0, Achievement.Type.Unlock, 1);
			Achievement.Submit(22, Achievement.Type.Max, 10);
		});
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Navigation/Button Achievements");
		Assert.True(Active("Canvas/Window Achievements/Achievements Display/Achievement 0/Unlocked"));
		Assert.True(Active("Canvas/Window Achievements/Achievements Display/Achievement 1/Locked"));
		host.Click("Canvas/Window Achievements/Button Claim");
		Assert.Equal(1 + 3, Data.GetGem());
		Assert.EndsWith("not interactable", host.Click("Canvas/Window Achievements/Button Claim"));
		// Two Next clicks go from page 1 to page 3 of 3.
		host.Click("Canvas/Window Achievements/Button Next", "Canvas/Window Achievements/Button Next");
		Assert.Contains("\"3 / 3\"", host.Look("Canvas/Window Achievements/Page Display"));
		Assert.True(Active("Canvas/Window Achievements/Achievements Display/Achievement 6/Unlocked/Claimed"));
		host.Click("Canvas/Window Achievements/Button Close");
		Assert.Contains("\"03 / 120\"", host.Look("Canvas/Top Menu/Gem Display"));
		Assert.False(Active("Canvas/Navigation/Button Achievements/Notification"));
	}

	[Fact]
	public void StageInfoAssignsSkipsAndEngages()
	{
		string prefs = Saved(() =>
		{
			ClearStages(30);
			// These flags keep the rating, completion and assignment pop-ups from covering the
			// map.
			Data.ratingIntroduced = Data.completionIntroduced = Data.tutorialHeroAssignmentIntroduced = true;
			HeroStatus.Unlock(Hero.Id.Sniper);
			HeroStatus.Unlock(Hero.Id.Rocketeer);
			HeroStatus.ActivateCooldown(Hero.Id.Sniper);
			HeroStatus.ActivateCooldown(Hero.Id.Rocketeer);
			Data.AddGold(10000);
			Stage.Select(31);
			// Stage 31 is the survival stage; one wave is advanced and submitted, so the longest
			// wave shows as 2.
			Stage.Start();
			Stage.NextSurvivalWave();
			Stage.SubmitSurvivalWave();
		});
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Map/Path/Stage 31/Badge");
		Assert.Contains("\"2\"", host.Look(Info + "Details/Longest Wave"));
		host.Click(Info + "Button Close");
		host.Wait(0.5f);
		host.Click("Canvas/Map/Path/Stage 4/Badge");
		Assert.Contains("\"" + Stage.GetCaption(4).ToUpper() + "\"", host.Look(Info + "Details/Text Caption"));
		Assert.Equal(new[] { 1, 1, 0 }, new[] { Index(Info + "Details/Difficulty/Stars/Star 2"), Index(Info + "Details/Gems/Gem 1"), Index(Info + "Details/Gems/Gem 2") });
		int gold = Data.GetGold(), cost = HeroStatus.GetSkipCost(Hero.Id.Sniper);
		host.Click(Info + "Team Status/Hero 1/Button Skip", Info + "Window Skip/Button Gold");
		Assert.Equal(gold - cost, Data.GetGold());
		// Each gold skip raises the next skip cost.
		Assert.True(HeroStatus.GetSkipCost(Hero.Id.Sniper) > cost);
		host.Wait(0.5f);
		host.Click(Info + "Team Status/Hero 2/Button Skip", Info + "Window Skip/Button Ads");
		host.Wait(1.5f);
		Assert.True(HeroStatus.IsCooldownReady(Hero.Id.Rocketeer));
		// The ads skip makes the Rocketeer ready without spending gold.
		Assert.Equal(gold - cost, Data.GetGold());
		host.Click(Info + "Team Status/Hero 1/Button Assign", Info + "Team Status/Hero 2/Button Assign", Info + "Team Status/Hero 2/Button Remove");
		Assert.True(HeroStatus.IsAssigned(Hero.Id.Sniper) && !HeroStatus.IsAssigned(Hero.Id.Rocketeer));
		host.Click(Info + "Button Engage");
		host.Wait(3);
		Assert.Single(GameObject.FindObjectsOfType<Game>());
	}

	[Fact]
	public void SavedProgressComesBackAfterANewStart()
	{
		string prefs = Saved(() =>
		{
			ClearStages(3, 2);
			Data.AddGold(1234);
			Data.ratingIntroduced = true;
			HeroStatus.LevelUp(Hero.Id.Gunner, HeroStatus.Status.ReloadSpeed);
			HeroStatus.ActivateCooldown(Hero.Id.Rocketeer);
			HeroStatus.IncreaseSkipCount();
			UpgradeTree.LevelUp(UpgradeTree.Branch.Critical);
			Achievement.Submit(2, Achievement.Type.Sum, 7);
			Achievement.Submit(23, Achievement.Type.Unlock, 1);
			Achievement.ClaimAll();
			Item.AddStock(Item.Id.Refresh, 2);
			Item.ClaimFree();
			Ability.Unlock(Ability.Id.Stop);
			EnemyStatus.Introduce(Enemy.Id.ZombieBoy);
		});
		string before = Snapshot();
		// Each value read by Snapshot must survive a Data.Save and reload. Cooldowns are cut to
		// whole minutes, so the time between the two snapshots does not change the string.
		Play.Start(prefs);
		Assert.Equal(before, Snapshot());
	}

	static string Snapshot()
	{
		return string.Join(",", Data.GetGold(), Data.GetGem(), Data.GetUnlockedGem(), Data.tutorialUpgradeIntroduced, Data.ratingIntroduced, Stage.GetClearedCount(), Stage.GetGemAcquired(3),
			HeroStatus.GetLevel(Hero.Id.Gunner, HeroStatus.Status.ReloadSpeed), (int)HeroStatus.GetCooldownLeft(Hero.Id.Rocketeer).TotalMinutes, HeroStatus.GetSkipCost(Hero.Id.Sniper), UpgradeTree.GetLevel(UpgradeTree.Branch.Critical),
			Achievement.GetUnlockedCount(), Achievement.HasUnclaimed(), Item.GetStock(Item.Id.Refresh), (int)Item.GetFreeCooldownLeft().TotalMinutes, Ability.IsUnlocked(Ability.Id.Stop), EnemyStatus.IsIntroduced(Enemy.Id.ZombieBoy));
	}

	[Fact]
	public void StageGemsBestKeptOnlyOnNormalStagesAndUnlockNext()
	{
		Play.Start();
		Assert.False(Stage.IsUnlocked(2));
		Stage.Select(1);
		Stage.Clear(2);
		// A worse clear (1 gem after 2) does not lower the stage's best.
		Stage.Clear(1);
		Assert.Equal(2, Stage.GetGemAcquired(1));
		Assert.True(Stage.IsUnlocked(2) && !Stage.IsUnlocked(3) && !Stage.IsPerfect(1));
		Stage.Clear(3);
		Assert.True(Stage.IsPerfect(1));
		Assert.Equal(1 + 3, Data.GetGem());
		Stage.Select(30);
		Stage.Clear(3);
		// Clearing stage 30 with 3 gems adds nothing to the unlocked gems, which stay at stage 1's
		// 3, but it still unlocks achievement 20 and stage 31.
		Assert.Equal(3, Data.GetUnlockedGem());
		Assert.True(Achievement.IsUnlocked(20) && Stage.IsUnlocked(31));
	}

	[Fact]
	public void AchievementSumMaxAndUnlockEachReachTheirTarget()
	{
		Play.Start();
		int raised = 0;
		Action<int> count = id => raised++;
		Achievement.onUnlock += count;
		Achievement.Submit(2, Achievement.Type.Sum, 299);
		Achievement.Submit(22, Achievement.Type.Max, 9);
		// Max keeps the highest value sent, so 3 after 9 changes nothing, and 10 is the first
		// value to unlock achievement 22.
		Achievement.Submit(22, Achievement.Type.Max, 3);
		Assert.False(Achievement.IsUnlocked(2) || Achievement.IsUnlocked(22));
		Achievement.Submit(2, Achievement.Type.Sum, 1);
		Achievement.Submit(22, Achievement.Type.Max, 10);
		Achievement.Submit(1, Achievement.Type.Unlock, 1);
		// A second Unlock for the same achievement raises no event, so onUnlock fires 3 times in
		// all.
		Achievement.Submit(1, Achievement.Type.Unlock, 1);
		Achievement.onUnlock -= count;
		Assert.Equal(3, raised);
		Assert.Equal(3, Achievement.GetUnlockedCount());
	}

	[Fact]
	public void SkipCostRisesWithEachSkipUpToItsCap()
	{
		Play.Start();
		int start = (int)TelnotixDataLoader.config.GetNumber("npc_skip_gold_base");
		int step = (int)TelnotixDataLoader.config.GetNumber("npc_skip_gold_increment");
		int cap = (int)TelnotixDataLoader.config.GetNumber("npc_skip_gold_limit");
		Assert.Equal(start, HeroStatus.GetSkipCost(Hero.Id.Sniper));
		// IncreaseSkipCount takes no hero, so the count is shared: after the Sniper's skips, the
		// Rocketeer's cost is also at the cap.
		HeroStatus.IncreaseSkipCount();
		Assert.Equal(start + step, HeroStatus.GetSkipCost(Hero.Id.Sniper));
		for (int i = 0; i < 100; i++)
		{
			HeroStatus.IncreaseSkipCount();
		}
		// After 101 skips, the cost has stopped rising at the configured limit.
		Assert.Equal(cap, HeroStatus.GetSkipCost(Hero.Id.Rocketeer));
	}
}
