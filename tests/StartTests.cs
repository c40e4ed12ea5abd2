using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The start, the screen, and back to the title.
public class StartTests
{
	// A returning player past the menu tutorials, with what prepare adds; returns the save.
	internal static string Returning(Action prepare = null)
	{
		string prefs = Play.NewPrefs();
		Play.Start(prefs);
		// These flags keep the menu tutorial windows from opening.
		Data.tutorialTeamIntroduced = Data.tutorialUpgradeIntroduced = Data.tutorialHeroAssignmentIntroduced = true;
		prepare?.Invoke();
		// Saved after prepare so its changes reach the file too.
		Data.Save();
		return prefs;
	}

	// Plays until done: taps the nearest zombie and answers the dialogs and windows that stop the game (0.2 s after they open).
	internal static void Until(GameHost host, Func<bool> done, float seconds = 200)
	{
		// done is checked before each 0.25 s step, so 200 s allow at most 800 steps; the final
		// assert fails on timeout.
		for (float t = 0; t < seconds && !done(); t += 0.25f)
		{
			host.Wait(0.25f);
			// Only enemies with x < 8 are tapped.
			Enemy enemy = UnityEngine.Object.FindObjectsOfType<Enemy>().Where(e => e.position.x < 8).FirstOrDefault();
			if (enemy != null)
			{
				host.Tap(enemy.hitPoint.x, enemy.hitPoint.y);
			}
			foreach (string path in new[] { "Dialog Overlay(Clone)", "Window Introduction(Clone)/Button Ok", "Window New Enemy(Clone)/Button Ok", "Window New Refugee(Clone)/Button Ok", "Window New Ability(Clone)/Button Ok" })
			{
				// Only the window's own name is searched; the button is then clicked under Canvas.
				if (GameObject.Find(path.Split('/')[0]) != null)
				{
					host.Wait(0.2f);
					host.Click("Canvas/" + path);
				}
			}
		}
		Assert.True(done());
	}

	[Fact]
	public void Start_MakesUidAndSaveOnce_LoadsDataAndConfig_ShowsMenu_LaterStartLoadsSave()
	{
		string prefs = Play.NewPrefs();
		GameHost host = Play.Start(prefs);
		string uid = PlayerPrefsX.GetString("uid");
		Assert.Equal(40, uid.Length);
		Assert.True(Data.HasSavedData());
		// Shows the config was loaded, not only the save.
		Assert.Equal(100, TelnotixDataLoader.config.GetNumber("stage_reward_1"));
		Stage.Select(1);
		Dialog.Start(Dialog.Type.Opening);
		Assert.All(new[] { HeroStatus.GetName(Hero.Id.Rocketeer), EnemyStatus.GetName(Enemy.Id.Ghoul), RefugeeStatus.GetName(Refugee.Id.Super), Item.GetName(Item.Id.Robot),
			Stage.GetCaption(31), Achievement.GetTitle(23), Ability.GetName(Ability.Id.Missile), GoldPack.GetDescription(GoldPack.Id.Pack3), UpgradeTree.GetTitle(UpgradeTree.Branch.Ability3, 4), Dialog.GetText() },
			text => Assert.NotEmpty(text));
		Assert.Contains("\"200\"", host.Look("Canvas/Top Menu"));
		Data.AddGold(5);
		Data.Save();
		host = Play.Start(prefs);
		Assert.Equal(uid, PlayerPrefsX.GetString("uid"));
		// 200 plus the 5 added and saved before the restart.
		Assert.Contains("\"205\"", host.Look("Canvas/Top Menu"));
		// A device that writes decimals with a comma reads the data's decimals the same.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes 0.5 as "0,5", so culture-dependent parsing of the data would give other
		// values.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Play.Start(prefs);
			Assert.Equal((0.5f, 1.5f), (HeroStatus.GetStatusValue(Hero.Id.Gunner, HeroStatus.Status.FiringSpeed), UpgradeTree.GetValue(UpgradeTree.Branch.Gold, 1)));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void Look_ShowsTextsAndClickable_ClickRefusesMissingInactiveDisabledNotInteractableCovered()
	{
		GameHost host = Play.Start();
		string menu = host.Look();
		foreach (string text in new[] { "\"200\"", "\"00 / 120\"", "\"00 / 24\"", "Text (48.4, -1.5) \"29\"", "Button Team (-6, -4.6) [click]", "Button Shop (0, -4.6) [disabled]" })
		{
			Assert.Contains(text, menu);
		}
		Assert.Equal("cannot click Canvas/Nothing: not found", host.Click("Canvas/Nothing"));
		Assert.Equal("cannot click Canvas/Window Team/Button Close: inactive", host.Click("Canvas/Window Team/Button Close"));
		Assert.Equal("cannot click Canvas/Navigation/Button Shop: disabled", host.Click("Canvas/Navigation/Button Shop"));
		// Refused clicks leave the screen unchanged.
		Assert.Equal(menu, host.Look());
		string upgrade = "Canvas/Window Team/Upgrades Display/Details/Button Upgrade";
		host.Click("Canvas/Navigation/Button Team", upgrade);
		// The first upgrade cost 100 of the starting 200 gold.
		Assert.Equal(100, Data.GetGold());
		// The open window's overlay catches the taps on what lies under it.
		Assert.Equal("cannot click Canvas/Navigation/Button Team: covered by Overlay", host.Click("Canvas/Navigation/Button Team"));
		Assert.Contains("Button Team (-6, -4.6) [covered by Overlay]", host.Look("Canvas/Navigation"));
		Assert.EndsWith("not interactable", host.Click(upgrade));
		// The refused upgrade spent nothing.
		Assert.Equal(100, Data.GetGold());
	}

	[Fact]
	public void Title_GoesThroughTransition_LoaderRunsOnce_SaveKept()
	{
		string prefs = Returning();
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Top Menu/Button Settings", "Canvas/Window Settings/Button Title");
		Assert.NotNull(GameObject.Find("Transition(Clone)"));
		// The transition ends within a second.
		host.Wait(1);
		Assert.Null(GameObject.Find("Transition(Clone)"));
		Assert.Null(GameObject.Find("Top Menu"));
		// Returning to the title keeps one Audio object, not a second one.
		Assert.Single(EngineHost.RootObjects, o => o.name == "Audio(Clone)");
		host.Click("Canvas/Button Start", "Canvas/Top Menu/Button Settings");
		Play.Start(prefs).Click("Canvas/Top Menu/Button Settings");
		// The save kept its 200 gold through the title and the restart.
		Assert.Equal(200, Data.GetGold());
	}
}
