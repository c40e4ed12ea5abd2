/*
 * End-to-end tests drive the game through GameHost from a new or returning save, covering paid
 * gold packs, rewarded ads, interstitial and analytics log lines, and the animated steps of a
 * stage. The tests share helpers: Before builds a save with earlier stages cleared and then enters
 * a stage, and WatchAd runs the close-early-then-watch pattern against a reward check the caller
 * passes in. Persistence is checked by calling Play.Start again on the same prefs path.
 * CheatSheet.autoShoot and Console.Error are changed through their type names, so tests that
 * change them put them back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The store, rewarded ads, analytics and the LWF-driven steps, each from the start.
public class OutsideTests
{
	static bool Music()
	{
		return GameObject.Find("Bgm").GetComponent<AudioSource>().isPlaying;
	}

	// Clicks a button that shows a rewarded ad: nothing yet and the sound paused; a few frames later the reward and the sound back.
	// First the player closes the ad before its end: no reward, and the sound back.
	static void WatchAd(GameHost host, string path, Func<bool> granted)
	{
		// The music must be playing beforehand, or the pause check after the second click would
		// prove nothing.
		Assert.True(Music());
		HZIncentivizedAd.TestClosesNextAdEarly = true;
		host.Click(path);
		host.Wait(0.1f);
		Assert.True(Music() && !granted());
		// This second click is expected to reward, so the early-close setting may only cover the
		// first ad shown.
		host.Click(path);
		// Checked with no wait: while the ad is up, the music is paused and nothing is granted
		// yet.
		Assert.False(Music() || granted());
		host.Wait(0.1f);
		Assert.True(Music() && granted());
	}

	static bool Summary()
	{
		return GameObject.Find("Window Summary(Clone)") != null;
	}

	static int Stock()
	{
		// A sum over three item kinds, so the free-item test can expect exactly 1 whichever kind
		// the claim grants.
		return Item.GetStock(Item.Id.Heal) + Item.GetStock(Item.Id.Refresh) + Item.GetStock(Item.Id.Robot);
	}

	// A save with the stages before `stage` cleared.
	static GameHost Before(int stage, Action prepare = null)
	{
		GameHost host = Play.Start(StartTests.Returning(() =>
		{
			// Clears stages 1 to stage-1: Before(12) clears 1 through 11, and Before(1) clears
			// none.
			for (int i = 1; i < stage; i++)
			{
				Stage.Select(i);
				Stage.Clear(3);
			}
			// Runs after the clears and inside the save setup, so its unlocks and stock are part
			// of the same save.
			prepare?.Invoke();
		}));
		// Opens the stage info and engages, so the returned host is already inside the stage.
		host.Click("Canvas/Map/Path/Stage " + stage + "/Badge", "Canvas/Window Stage Info/Button Engage");
		return host;
	}

	[Fact]
	public void GoldPack_UnpaidAddsNothing_PaidAddsItsGoldOnceAndSaved()
	{
		string prefs = StartTests.Returning();
		GameHost host = Play.Start(prefs);
		string buy = "Canvas/Window Shop/Gold Packs Display/Gold Pack 1/Button Buy";
		host.Click("Canvas/Navigation/Button Shop", buy);
		// The first click on Buy, with no payment, must leave the gold at its starting 200.
		Assert.Equal(200, Data.GetGold());
		UnityPurchasing.TestPaysNextPurchase = true;
		// Two clicks and one paid purchase: 200 + 50000 = 50200 shows the pack is added once, not
		// once per click.
		host.Click(buy, buy);
		Assert.Equal(50200, Data.GetGold());
		Play.Start(prefs);
		Assert.Equal(50200, Data.GetGold());
	}

	[Fact]
	public void ShopFreeItemAndGold_GrantedOnceAfterAd()
	{
		string prefs = StartTests.Returning(() => { Stage.Select(1); Stage.Clear(3); });
		// Time marks of zero make both free cooldowns ready when the game starts.
		PlayerPrefsX.SetString("item_free_time_mark", "0");
		PlayerPrefsX.SetString("gold_free_time_mark", "0");
		PlayerPrefs.Save();
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Navigation/Button Shop");
		WatchAd(host, "Canvas/Window Shop/Items Display/Item 0/Button Claim", () => Stock() == 1);
		host.Click("Canvas/Window Shop/Window Claim/Button Close");
		WatchAd(host, "Canvas/Window Shop/Gold Packs Display/Gold Pack 0/Button Claim", () => Data.GetGold() == 250);
		host.Click("Canvas/Window Shop/Window Claim/Button Close");
		Play.Start(prefs);
		Assert.Equal((1, 250), (Stock(), Data.GetGold()));
		// Each claim restarted its cooldown, and the restart from the saved file keeps that.
		Assert.False(Item.IsFreeCooldownReady() || GoldPack.IsFreeCooldownReady());
	}

	[Fact]
	public void HeroCooldown_SkippedAfterAd()
	{
		GameHost host = Play.Start(StartTests.Returning(() => { HeroStatus.Unlock(Hero.Id.Sniper); HeroStatus.ActivateCooldown(Hero.Id.Sniper); }));
		host.Click("Canvas/Map/Path/Stage 1/Badge", "Canvas/Window Stage Info/Team Status/Hero 1/Button Skip");
		WatchAd(host, "Canvas/Window Stage Info/Window Skip/Button Ads", () => HeroStatus.IsCooldownReady(Hero.Id.Sniper));
	}

	[Fact]
	public void SecondChance_AfterLoss_GivesLifeOnceAfterAd()
	{
		// With no automatic shooting, stage 12 is lost and the second chance window opens.
		CheatSheet.autoShoot = false;
		try
		{
			GameHost host = Before(12);
			StartTests.Until(host, () => GameObject.Find("Window Second Chance(Clone)") != null);
			host.Wait(0.2f);
			WatchAd(host, "Canvas/Window Second Chance(Clone)/Button Yes", () => host.Look("Canvas/HUD/Bottom/Life Display").Contains("\"05 / 20\""));
			// After the life is given, the stage runs on to its summary.
			StartTests.Until(host, Summary);
		}
		finally
		{
			CheatSheet.autoShoot = true;
		}
	}

	[Fact]
	public void ExtraGold_OnSummary_AddedOnceAfterAd()
	{
		GameHost host = Before(1);
		StartTests.Until(host, Summary);
		host.Wait(0.2f);
		string summary = "Canvas/Window Summary(Clone)/";
		// The drop bonus is the text between the first pair of quotes in Look's output: a bonus of
		// 20 gives a total of 120.
		int total = 100 + int.Parse(host.Look(summary + "Content/Drop Bonus/Text").Split('"')[1]);
		WatchAd(host, summary + "Button Extra Gold", () => GameObject.Find("Button Extra Gold") == null);
		host.Click(summary + "Button Ok");
		// Extra gold scales the total by 3/2 with integer division: a total of 120 gives 200 + 180
		// = 380, and 121 gives 200 + 181.
		Assert.Equal(200 + total * 3 / 2, Data.GetGold());
	}

	[Fact]
	public void Analytics_LaunchUpgradesAndSummary_TrackedWithParameters()
	{
		StringWriter log = new StringWriter();
		TextWriter error = Console.Error;
		// Ad and analytics messages are read from the error stream, so it is captured here and
		// restored in finally.
		Console.SetError(log);
		try
		{
			GameHost host = Play.Start();
			host.Click("Canvas/Navigation/Button Team", "Canvas/Window Team/Upgrades Display/Details/Button Upgrade", "Canvas/Window Team/Button Close");
			host.Click("Canvas/Navigation/Button Upgrades", "Canvas/Window Upgrades/Details/Button Upgrade", "Canvas/Window Upgrades/Button Close");
			host.Click("Canvas/Map/Path/Stage 1/Badge", "Canvas/Window Stage Info/Button Engage");
			StartTests.Until(host, Summary);
			Assert.Contains("[Heyzap] interstitial ad shown", log.ToString());
			// A second stage won in the same session shows no interstitial (the game's frequency rule).
			host.Click("Canvas/Window Summary(Clone)/Button Ok");
			StartTests.Until(host, () => GameObject.Find("Top Menu") != null);
			host.Click("Canvas/Map/Path/Stage 1/Badge", "Canvas/Window Stage Info/Button Engage");
			StartTests.Until(host, Summary);
			Assert.Single(log.ToString().Split('\n'), l => l.Contains("[Heyzap] interstitial ad shown"));
			// Five minutes later, spent in the menu, the next stage won shows one again.
			host.Click("Canvas/Window Summary(Clone)/Button Ok");
			StartTests.Until(host, () => GameObject.Find("Top Menu") != null);
			host.Wait(300);
			host.Click("Canvas/Map/Path/Stage 1/Badge", "Canvas/Window Stage Info/Button Engage");
			StartTests.Until(host, Summary);
		}
		finally
		{
			Console.SetError(error);
		}
		// Counted after the restore: of three wins, only the first and the one after the
		// 300-second wait show an interstitial.
		Assert.Equal(2, log.ToString().Split('\n').Count(l => l.Contains("[Heyzap] interstitial ad shown")));
		foreach (string line in new[] { "launch api_key=YOUR_OMNIATA_API_KEY uid=" + PlayerPrefsX.GetString("uid") + " org=telnotix log_level=Debug", "track char_upgrade char=gunner status=damage level=1",
			"track upgrade_tree branch=1 level=1", "track current_status stage_cleared=1 gold=100 gem=" + Data.GetGem() })
		{
			// Carriage returns are removed so that lines ending in "\r\n" still match the expected
			// text ending in "\n".
			Assert.Contains("[Omniata] " + line + "\n", log.ToString().Replace("\r", ""));
		}
	}

	// The heroes' shots and reload, the reload indicator, the victory badge and gems, the play-once effects and the transitions.
	[Fact]
	public void LwfSteps_InStage1_ReachTheirResults()
	{
		GameHost host = Before(1);
		// The transition must be present right after engaging.
		Assert.NotNull(GameObject.Find("Transition(Clone)"));
		StartTests.Until(host, () => GameObject.Find("Reload Indicator") != null);
		// The reload indicator must go away again within the limit given as 3.
		StartTests.Until(host, () => GameObject.Find("Reload Indicator") == null, 3);
		StartTests.Until(host, Summary);
		Assert.Equal(3, Stage.GetGemAcquired(1));
		Assert.Null(GameObject.Find("Gem 1"));
		// No play-once effect is left among the root objects, so each one removed itself.
		Assert.DoesNotContain(EngineHost.RootObjects, o => new[] { "Blood", "Label", "Effect", "Stage Start", "Transition" }.Any(o.name.StartsWith));
		host.Click("Canvas/Window Summary(Clone)/Button Ok");
		StartTests.Until(host, () => GameObject.Find("Top Menu") != null, 2);
	}

	[Fact]
	public void LwfSteps_BombAndRobot_ReachTheirResults()
	{
		CheatSheet.autoShoot = false;
		try
		{
			// Every zombie and refugee known: no window pauses the game.
			GameHost host = Before(12, () =>
			{
				Ability.Unlock(Ability.Id.Bomb);
				Item.AddStock(Item.Id.Robot);
				// The cast loop covers every enemy id from 0 up to Ghoul.
				for (int i = 0; i <= (int)Enemy.Id.Ghoul; i++)
				{
					EnemyStatus.Introduce((Enemy.Id)i);
				}
				RefugeeStatus.Introduce(Refugee.Id.Normal);
				RefugeeStatus.Introduce(Refugee.Id.Super);
			});
			Enemy[] ground = null;
			// ground is assigned inside the predicate, so it holds the list from the poll that
			// passed; sorting by maxHp puts the weakest first.
			StartTests.Until(host, () => (ground = UnityEngine.Object.FindObjectsOfType<Enemy>().Where(e => !e.IsFlying() && e.position.x < 7).OrderBy(e => e.maxHp).ToArray()).Length > 3);
			host.Click("Canvas/HUD/Bottom/Ability Display/Button Bomb");
			host.Tap(ground[0].hitPoint.x, ground[0].hitPoint.y);
			host.Wait(1.2f);
			Assert.True(ground[0].IsDead());
			// The robot's targets are the enemies still alive and to the right of -2.5.
			ground = ground.Where(e => !e.IsDead() && e.position.x > -2.5).ToArray();
			host.Click("Canvas/HUD/Top/Button Items", "Canvas/HUD/Top/Button Item 3");
			host.Wait(1.2f);
			// Without this check, Assert.All would pass on an empty list.
			Assert.NotEmpty(ground);
			Assert.All(ground, e => Assert.True(e.IsDead()));
		}
		finally
		{
			CheatSheet.autoShoot = true;
		}
	}
}
