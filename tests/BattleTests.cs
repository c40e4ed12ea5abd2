using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The battle: each job from Engage on a stage, then the rules the jobs rest on.
public class BattleTests
{
	const string Hud = "Canvas/HUD/";
	const string Summary = "Canvas/Window Summary(Clone)/";

	// A save past the menu tutorials, the stages before `stage` cleared, their abilities learnt (`prepare` adds to it); then Engage.
	// Unless `first`, every enemy, refugee and the objective are already introduced.
	static GameHost Engage(int stage, Action prepare = null, bool first = false)
	{
		string prefs = Play.NewPrefs();
		Play.Start(prefs);
		Data.tutorialTeamIntroduced = Data.tutorialUpgradeIntroduced = Data.tutorialHeroAssignmentIntroduced = Data.ratingIntroduced = Data.completionIntroduced = true;
		for (int i = 1; i < stage; i++)
		{
			Stage.Select(i);
			Stage.Clear(3);
		}
		HeroStatus.Unlock(Hero.Id.Sniper);
		HeroStatus.Unlock(Hero.Id.Rocketeer);
		foreach (Ability.Id id in Enum.GetValues(typeof(Ability.Id)))
		{
			// Strictly below: an ability unlocked at this very stage is left for its introduction
			// window, as AnAbilityIsIntroducedAtItsStageThenLearnt expects.
			if (Ability.GetUnlockingStage(id) < stage)
			{
				Ability.Unlock(id);
			}
		}
		if (!first)
		{
			Data.objectiveIntroduced = Data.tutorialShootIntroduced = true;
			foreach (Enemy.Id id in Enum.GetValues(typeof(Enemy.Id)))
			{
				EnemyStatus.Introduce(id);
			}
			RefugeeStatus.Introduce(Refugee.Id.Normal);
			RefugeeStatus.Introduce(Refugee.Id.Super);
		}
		prepare?.Invoke();
		Data.Save();
		// A second start on the same prefs, so the map and battle are built from the save just
		// written rather than from the first start's state.
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Map/Path/Stage " + stage + "/Badge", "Canvas/Window Stage Info/Button Engage");
		host.Wait(2);
		return host;
	}

	/// <summary>
	/// Assigns the two heroes Engage unlocks; meant as `prepare`, so the assignment is in the save
	/// before the second start.
	/// </summary>
	static void Heroes()
	{
		HeroStatus.Assign(Hero.Id.Sniper);
		HeroStatus.Assign(Hero.Id.Rocketeer);
	}

	// Clicks what asks for it (introduction windows, the dialog), each once open 0.2 s as a player does (a pause comes 0.12 s after a window).
	static void Through(GameHost host, float seconds)
	{
		string[] asks = { "Window New Ability(Clone)/Button Ok", "Dialog Overlay(Clone)" };
		// Each turn is 0.25 s plus 0.2 s per click, and only the 0.25 s steps count toward
		// `seconds`: Through(host, 2) is eight turns.
		for (float t = 0; t < seconds; t += 0.25f)
		{
			foreach (string ask in asks)
			{
				if (Clickable(host, "Canvas/" + ask))
				{
					host.Wait(0.2f);
					host.Click("Canvas/" + ask);
				}
			}
			host.Wait(0.25f);
		}
	}

	/// <summary>
	/// Polls in `step` slices, running `each` before every wait; `done` is checked first, so a
	/// condition already true waits nothing. Fails once 120 s of waiting have passed.
	/// </summary>
	static void Until(GameHost host, Func<bool> done, Action each = null, float step = 0.25f)
	{
		for (float t = 0; !done(); t += step)
		{
			Assert.True(t < 120, "timed out");
			each?.Invoke();
			host.Wait(step);
		}
	}

	static bool Clickable(GameHost host, string path)
	{
		// Reads only the first line of Look's report, which ends in "[click]" when `path` can be
		// clicked.
		return host.Look(path).Split('\n')[0].EndsWith("[click]");
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	static string Life()
	{
		return Text(Hud + "Bottom/Life Display/Text");
	}

	static void Set(string field, object value)
	{
		EngineHost.SetField(GameObject.Find("Game").GetComponent<Game>(), field, value);
	}

	static Enemy[] Enemies()
	{
		// Ordered by x, so Enemies()[0] is the leftmost enemy.
		return UnityEngine.Object.FindObjectsOfType<Enemy>().OrderBy(e => e.position.x).ToArray();
	}

	static void Tap(GameHost host, ITarget target)
	{
		host.Tap(target.hitPoint.x, target.hitPoint.y);
	}

	static AudioSource Music()
	{
		return GameObject.Find("Audio(Clone)/Bgm").GetComponent<AudioSource>();
	}

	static string[] Sounds()
	{
		return GameObject.Find("Audio(Clone)").GetComponents<AudioSource>().Where(s => s.clip != null && s.isPlaying).Select(s => s.clip.name).ToArray();
	}

	[Fact]
	public void NormalStageOnItsFirstPlay()
	{
		GameHost host = Engage(1, first: true);
		// No refugees, so every spawn and the enemy counts below are zombies.
		Set("refugeeChance", 0);
		Assert.True(Shown("Canvas/Window Introduction(Clone)"));
		Assert.Equal(0, Time.timeScale);
		host.Click("Canvas/Window Introduction(Clone)/Button Ok");
		host.Wait(1);
		Assert.NotEmpty(Text("Canvas/Dialog Box(Clone)/Text"));
		Through(host, 1);
		// The first zombie opens its introduction and the tap tutorial.
		Until(host, () => Enemies().Length == 1);
		host.Wait(0.2f);
		Assert.Equal("ZOMBIE BOY", Text("Canvas/Window New Enemy(Clone)/Content/Text Name"));
		Assert.True(Shown("Canvas/Tutorial Shoot"));
		host.Click("Canvas/Window New Enemy(Clone)/Button Ok");
		// The stage's interval (3 s) between spawns; the same kind is not introduced again.
		host.Wait(2.5f);
		Assert.Single(Enemies());
		host.Wait(0.5f);
		Assert.Equal(2, Enemies().Length);
		Assert.False(Shown("Canvas/Window New Enemy(Clone)"));
		// Two spawns out of the stage's eight gives a fill of 0.25.
		Assert.Equal(2 / 8f, GameObject.Find(Hud + "Bottom/Stage Display/Progress Bar").GetComponent<Image>().fillAmount);
		// A tap locks the zombie: the crosshair, the tutorial done, the Gunner fires until it falls.
		Enemy first = Enemies()[0];
		Tap(host, first);
		Assert.True(Shown("Crosshair"));
		Assert.False(Shown("Canvas/Tutorial Shoot"));
		// UnityEngine.Object's == is true for a destroyed object, so this ends when the zombie is
		// destroyed.
		Until(host, () => first == null);
		// He reloads once his ammo is spent.
		Until(host, () => Text(Hud + "Bottom/Ammo Display/Text") == "00 / 06", () =>
		{
			Enemy next = Enemies().FirstOrDefault(e => e.targetable);
			if (next != null)
			{
				Tap(host, next);
			}
		});
		host.Wait(0.2f);
		Assert.True(Shown("Reload Indicator"));
		Until(host, () => Text(Hud + "Bottom/Ammo Display/Text") != "00 / 06");
		Assert.True(int.Parse(Text(Hud + "Bottom/Ammo Display/Text").Substring(0, 2)) >= 5);
	}

	[Fact]
	public void ZombiesTakeLifeRefugeesBringLifeOrGoldAndDieToStrayShots()
	{
		GameHost host = Engage(2);
		Through(host, 2);
		Set("refugeeChance", 100);
		// The first refugee comes at full life: a tenth of the stage reward (123) in gold.
		Until(host, () => Shown("Canvas/Effect Gold Reward(Clone)"));
		// 123 / 10 = 12.3, shown as 12.
		Assert.Equal("12", Text("Canvas/Effect Gold Reward(Clone)/Text"));
		Assert.Equal("20 / 20", Life());
		// Zombies at the tower take life; a refugee brings some back.
		int low = 20;
		bool raised = false;
		Until(host, () =>
		{
			// Life reads as two padded digits over the maximum ("05 / 20"), so the first two
			// characters are the current life.
			int now = int.Parse(Life().Substring(0, 2));
			// Life rising above the lowest value seen can only be a refugee's arrival, since
			// zombies only take it.
			raised |= now > low;
			low = Math.Min(low, now);
			return raised;
		});
		// A refugee in the line of fire takes the Gunner's shot.
		Refugee refugee = UnityEngine.Object.FindObjectsOfType<Refugee>().First();
		Enemy enemy = Enemies().First(e => e.position.x > 0);
		Vector2 muzzle = UnityEngine.Object.FindObjectsOfType<Hero>().Single().shootingPoint;
		// Two units from the muzzle toward the enemy, so the refugee stands in the shot's path
		// before the enemy does.
		refugee.transform.position = muzzle + (enemy.hitPoint - muzzle).normalized * 2 - new Vector2(0, 0.8f);
		Tap(host, enemy);
		host.Wait(0.5f);
		Assert.True(refugee == null);
		Assert.Contains("sfx refugee dead", Sounds());
	}

	[Fact]
	public void WinGivesTheRewardAndOpensTheNextStage()
	{
		GameHost host = Engage(1, Heroes);
		Through(host, 2);
		int gold = Data.GetGold();
		Until(host, () => Shown("Victory(Clone)"));
		Assert.Equal("bgm win", Music().clip.name);
		Until(host, () => Shown(Summary + "Button Ok"));
		Assert.True(Shown(Summary + "Content/Status/Cleared"));
		Assert.Equal("100", Text(Summary + "Content/Reward/Text"));
		int total = int.Parse(Text(Summary + "Content/Total/Text"));
		// The total is the fixed reward of 100 plus whatever drop bonus the battle gave.
		Assert.Equal(100 + int.Parse(Text(Summary + "Content/Drop Bonus/Text")), total);
		host.Click(Summary + "Button Ok");
		Until(host, () => Shown("Canvas/Map"));
		Assert.Equal(gold + total, Data.GetGold());
		Assert.True(Stage.IsCleared(1) && Stage.IsUnlocked(2));
		Assert.False(HeroStatus.IsAssigned(Hero.Id.Sniper) || HeroStatus.IsCooldownReady(Hero.Id.Sniper));
		// The gold is saved at once: a new start on the same save has it.
		Play.Start(EngineHost.PlayerPrefsPath);
		Assert.Equal(gold + total, Data.GetGold());
	}

	// Gems by the life left: 18 or more 3, 10 or more 2, else 1.
	[Fact]
	public void GemsFollowTheLifeLeft()
	{
		foreach (int[] c in new[] { new[] { 18, 3 }, new[] { 10, 2 }, new[] { 9, 1 } })
		{
			GameHost host = Engage(1, Heroes);
			Through(host, 2);
			Set("life", c[0]);
			// Without refugees nothing brings life back above the set value, so the gems depend on
			// it alone.
			Set("refugeeChance", 0);
			Until(host, () => Shown(Summary + "Button Ok"));
			Assert.Equal(c[1], Stage.GetGemAcquired(1));
		}
	}

	[Fact]
	public void LoseOffersASecondChanceThenTheFailedSummary()
	{
		GameHost host = Engage(1);
		Through(host, 2);
		// One life left: the next zombie at the tower loses the stage.
		Set("life", 1);
		// Yes as soon as the window opens, before its pause comes: the tap lasts past the pause, and Yes ends it.
		Until(host, () => Shown("Canvas/Window Second Chance(Clone)"), step: 0.02f);
		host.Click("Canvas/Window Second Chance(Clone)/Button Yes");
		host.Wait(0.5f);
		// The second chance puts life back at 5 and the game runs again.
		Assert.Equal("05 / 20", Life());
		Assert.Equal(1, Time.timeScale);
		// The next loss has no second chance.
		Set("life", 1);
		Until(host, () => Shown(Summary + "Button Ok"));
		Assert.False(Shown("Canvas/Window Second Chance(Clone)"));
		Assert.True(Shown(Summary + "Content/Status/Failed"));
		Assert.Equal("0", Text(Summary + "Content/Reward/Text"));
		Assert.Equal("bgm lose", Music().clip.name);
		Assert.True(Music().volume < 1);
		// The lose track starts quieter and reaches full volume within 1.2 s, while the summary
		// keeps the game paused.
		host.Wait(1.2f);
		Assert.Equal(1, Music().volume);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("cannot click " + Hud + "Top/Button Items: covered by Overlay(Clone)", host.Click(Hud + "Top/Button Items"));
		host.Click(Summary + "Button Ok");
		Until(host, () => Shown("Canvas/Map"));
		Assert.False(Stage.IsCleared(1));
		// Five minutes after the ad, spent in the menu, a loss offers it again.
		host.Wait(300);
		host.Click("Canvas/Map/Path/Stage 1/Badge", "Canvas/Window Stage Info/Button Engage");
		host.Wait(2);
		Through(host, 2);
		Set("life", 1);
		// Waits for either window, so a missing second chance fails on the assert below, not by
		// time-out.
		Until(host, () => Shown("Canvas/Window Second Chance(Clone)") || Shown(Summary + "Button Ok"));
		Assert.True(Shown("Canvas/Window Second Chance(Clone)"));
	}

	[Fact]
	public void PauseStopsResumeGoesOnQuitEndsAsALoss()
	{
		GameHost host = Engage(3);
		// Six seconds at stage 3, so an enemy is already on the field to watch during the pause.
		Through(host, 6);
		host.Click(Hud + "Top/Button Pause");
		host.Wait(0.2f);
		Enemy enemy = Enemies()[0];
		float x = enemy.position.x;
		host.Wait(1);
		Assert.Equal(x, enemy.position.x);
		host.Click("Canvas/Window Pause(Clone)/Button Resume");
		host.Wait(0.5f);
		Assert.True(enemy.position.x < x);
		host.Click(Hud + "Top/Button Pause");
		host.Wait(0.2f);
		host.Click("Canvas/Window Pause(Clone)/Button Quit");
		host.Wait(0.2f);
		host.Click("Canvas/Message Box(Clone)/Button Yes");
		// Quitting counts as a loss, yet it offers no second chance.
		Assert.False(Shown("Canvas/Window Second Chance(Clone)"));
		Assert.True(Shown(Summary + "Content/Status/Failed"));
		// Ok at once, before the summary's pause comes: the tap lasts past it and the menu comes.
		host.Click(Summary + "Button Ok");
		Until(host, () => Shown("Canvas/Map"));
	}

	[Fact]
	public void AnAbilityIsIntroducedAtItsStageThenLearnt()
	{
		// No Through here: the window for this stage's ability must still be open.
		GameHost host = Engage(2);
		Assert.Equal("BOMB", Text("Canvas/Window New Ability(Clone)/Content/Text Name"));
		Assert.Equal("20 sec", Text("Canvas/Window New Ability(Clone)/Content/Text Cooldown"));
		// Through(host, 0.1f) is one turn: t = 0 passes the check, t = 0.25 does not.
		Until(host, () => Shown("Canvas/Tutorial Ability"), () => Through(host, 0.1f));
		// The bomb can't be clicked while its tutorial is shown.
		Assert.False(Clickable(host, Hud + "Bottom/Ability Display/Button Bomb"));
		host.Wait(8);
		Assert.True(Ability.IsUnlocked(Ability.Id.Bomb));
		Assert.False(Shown("Canvas/Tutorial Ability"));
		Assert.True(Clickable(host, Hud + "Bottom/Ability Display/Button Bomb"));
	}

	// Bomb: damage and (from the tree's Ability1 level 2) stun; Stop sweeps the field; missiles fall in turn; each cools down.
	[Fact]
	public void AbilitiesActThenCoolDown()
	{
		string bomb = Hud + "Bottom/Ability Display/Button Bomb", stop = Hud + "Bottom/Ability Display/Button Stop";
		GameHost host = Engage(13, () =>
		{
			UpgradeTree.LevelUp(UpgradeTree.Branch.Ability1);
			UpgradeTree.LevelUp(UpgradeTree.Branch.Ability1);
		});
		Through(host, 2);
		Until(host, () => Enemies().Any(e => e.id == Enemy.Id.Giant && e.targetable));
		Enemy giant = Enemies().First(e => e.id == Enemy.Id.Giant);
		// The bomb is armed by its button and dropped where the next tap lands.
		host.Click(bomb);
		Tap(host, giant);
		Assert.False(Clickable(host, bomb));
		Until(host, () => giant.state == Enemy.State.Stun);
		Assert.False(giant.IsDead());
		host.Wait(1.2f);
		Assert.Equal(Enemy.State.Run, giant.state);

		Enemy[] field = Enemies();
		host.Click(stop);
		host.Wait(2);
		// Only the enemies present when Stop was clicked are checked; later spawns may not be
		// stopped.
		Assert.All(field, e => Assert.Equal(Enemy.State.Stop, e.state));
		float x = giant.position.x;
		host.Wait(0.5f);
		Assert.Equal(x, giant.position.x);
		Assert.False(Clickable(host, stop));

		// An enemy one missile can kill, so its destruction below proves a hit.
		Until(host, () => Enemies().Any(e => e.maxHp <= Ability.GetMissileDamage()));
		host.Click(Hud + "Bottom/Ability Display/Button Missile");
		HashSet<Missile> missiles = new HashSet<Missile>(UnityEngine.Object.FindObjectsOfType<Missile>());
		Enemy target = Enemies().First(e => e.maxHp <= Ability.GetMissileDamage());
		// Moves the target onto the first missile so it is struck.
		target.transform.position = missiles.Single().transform.position;
		host.Wait(1.6f);
		Assert.True(target == null);
		// The set keeps missiles already destroyed, so three distinct ones means all three fell in
		// turn.
		Until(host, () => missiles.Count == 3, () => missiles.UnionWith(UnityEngine.Object.FindObjectsOfType<Missile>()));
		// The bomb's cooldown (20 s) ends before Stop's (30 s).
		Until(host, () => Clickable(host, bomb));
		// The bomb was used before Stop, so with its shorter cooldown it must come back first;
		// Stop still waiting here shows the two cooldowns are kept apart.
		Assert.False(Clickable(host, stop));
		Until(host, () => Clickable(host, stop));
	}

	[Fact]
	public void ItemsHealRefreshAndSendTheRobot()
	{
		string items = Hud + "Top/Button Items", item = Hud + "Top/Button Item ";
		GameHost host = Engage(5, () =>
		{
			Item.AddStock(Item.Id.Heal);
			Item.AddStock(Item.Id.Refresh);
			Item.AddStock(Item.Id.Robot);
		});
		Through(host, 2);
		float top = GameObject.Find(items).transform.position.y;
		host.Click(items);
		host.Wait(1);
		// The open menu drops item 3 more than three units below the Items button.
		Assert.True(GameObject.Find(item + "3").transform.position.y < top - 3);
		Assert.True(Shown(items + "/Selection"));

		Set("life", 10);
		host.Click(item + "1");
		// The heal adds 5: 10 becomes 15.
		Assert.Equal("15 / 20", Life());
		Assert.Equal(0, Item.GetStock(Item.Id.Heal));
		Assert.Equal("x 0", Text(item + "1/Text Stock"));

		host.Click(Hud + "Bottom/Ability Display/Button Bomb");
		// Uses the bomb so that Refresh has a cooldown to clear.
		host.Tap(0, -2);
		host.Click(item + "2");
		Assert.True(Clickable(host, Hud + "Bottom/Ability Display/Button Bomb"));

		// The robot kills the walking zombies in front of it, not the flying ones.
		Until(host, () => Enemies().Any(e => e.IsFlying() && e.targetable) && Enemies().Count(e => !e.IsFlying()) > 1);
		Enemy[] field = Enemies();
		host.Click(item + "3");
		host.Wait(1.2f);
		// Flying enemies must still exist and walking ones be destroyed, by Object's == on
		// destroyed objects.
		Assert.All(field, e => Assert.True(e.IsFlying() ? e != null : e == null));
		Assert.Equal(0, Item.GetStock(Item.Id.Robot));

		host.Click(items);
		host.Wait(1);
		// Back at the button's height, to three decimal places.
		Assert.Equal(top, GameObject.Find(item + "3").transform.position.y, 3);
		Assert.False(Shown(items + "/Selection"));
	}

	// Waves without end, each of more zombies, closer together; the longest wave is kept.
	[Fact]
	public void SurvivalWavesAndTheLongestWave()
	{
		GameHost host = Engage(31, Heroes);
		string wave = Hud + "Bottom/Stage Display/Text";
		Assert.Equal("WAVE 1", Text(wave));
		Until(host, () => Text(wave) == "WAVE 2");
		float start = Time.time;
		// 13 zombies, 2.4 s apart.
		Until(host, () => Text(wave) == "WAVE 3");
		// 13 × 2.4 s = 31.2 s from WAVE 2 to WAVE 3; ±0.3 s allows for the 0.25 s polling.
		Assert.InRange(Time.time - start, 31.2f - 0.3f, 31.2f + 0.3f);
		host.Click(Hud + "Top/Button Pause");
		host.Wait(0.2f);
		host.Click("Canvas/Window Pause(Clone)/Button Quit");
		host.Wait(0.2f);
		host.Click("Canvas/Message Box(Clone)/Button Yes");
		Assert.Equal("3", Text(Summary + "Content Survival/Current Wave/Text"));
		Assert.Equal("3", Text(Summary + "Content Survival/Longest Wave/Text"));
		// Quitting at wave 3 still records 3 as the longest.
		Assert.Equal(3, Stage.GetSurvivalLongestWave());
	}

	[Fact]
	public void AchievementsUnlockInPlayWithTheirPopUp()
	{
		// One short of each target: 2000 Gunner shots, 2000 kills, 50 bombs.
		GameHost host = Engage(3, () =>
		{
			// Ids 5, 18 and 11 are the shots, kills and bombs targets, each one short.
			Achievement.Submit(5, Achievement.Type.Sum, 1999);
			Achievement.Submit(18, Achievement.Type.Sum, 1999);
			Achievement.Submit(11, Achievement.Type.Sum, 49);
		});
		Through(host, 2);
		Until(host, () => Enemies().Any(e => e.targetable));
		Enemy enemy = Enemies()[0];
		Tap(host, enemy);
		List<string> titles = new List<string>();
		Action seen = () => titles.AddRange(UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name == "Text Title" && t.transform.parent.name == "Window Achievement Unlock(Clone)").Select(t => t.text).Except(titles).ToArray());
		// Polls every 0.05 s so each pop-up's title is read before the next one covers it.
		Until(host, () => enemy == null, seen, 0.05f);
		host.Click(Hud + "Bottom/Ability Display/Button Bomb");
		// The bomb's title must be read here: its pop-up opens on the button click, and no reading
		// follows the tap.
		seen();
		host.Tap(0, -2);
		Assert.True(Achievement.IsUnlocked(5) && Achievement.IsUnlocked(18) && Achievement.IsUnlocked(11));
		// Each shown in turn, the newest over the one before; four seconds after the last, none is left.
		Assert.Equal(new[] { 5, 18, 11 }.Select(Achievement.GetTitle), titles);
		host.Wait(4.5f);
		Assert.False(Shown("Canvas/Window Achievement Unlock(Clone)"));
	}

	// Each stage's music: gameplay 1 below stage 15, gameplay 2 below 30, the final stage's, survival's; faded in.
	[Fact]
	public void EachStagePlaysItsMusic()
	{
		foreach ((int stage, string music) in new[] { (14, "bgm gameplay 1"), (15, "bgm gameplay 2"), (30, "bgm pre boss 1"), (31, "bgm survival") })
		{
			Engage(stage);
			Assert.Equal(music, Music().clip.name);
			// Engage's two seconds are enough for the fade-in to reach full volume.
			Assert.True(Music().isPlaying && Music().volume == 1);
		}
		// A track played during a fade-out, with no fade-in, is heard in full and goes on.
		Audio.FadeBgm(Bgm.FadeType.Out);
		EngineHost.Advance(0.5f);
		Audio.PlayBgm("bgm boss", true);
		EngineHost.Advance(1);
		Assert.True(Music().isPlaying && Music().volume == 1);
	}

	// A shot that hits leaves the rest of the tick running: a rocket in flight moves on in it.
	[Fact]
	public void AHitLeavesTheRocketsFlying()
	{
		GameHost host = Engage(1, Heroes);
		Through(host, 2);
		Rocket rocket = null;
		Bullet bullet = null;
		// Steps one 60th of a second at a time so the frame of the hit can be singled out.
		Until(host, () => (rocket = UnityEngine.Object.FindObjectsOfType<Rocket>().FirstOrDefault()) != null && (bullet = UnityEngine.Object.FindObjectsOfType<Bullet>().FirstOrDefault()) != null && Enemies().Any(e => e.targetable), step: 1 / 60f);
		// Puts the bullet on a reachable enemy's hit point so it hits on the next frame.
		bullet.transform.position = Enemies().First(e => e.targetable).hitPoint;
		Vector3 before;
		// `before` ends as the rocket's position at the start of the frame in which the bullet
		// went, so the assert looks at that frame alone.
		do
		{
			before = rocket.transform.position;
			host.Wait(1 / 60f);
		}
		while (bullet != null);
		Assert.NotEqual(before, rocket.transform.position);
	}

	// A shot deals the Gunner's damage (8 to 12: two shots for a 15 hp zombie); a critical doubles it (one shot).
	[Fact]
	public void ACriticalDoublesTheShotDamage()
	{
		GameHost host = Engage(1);
		Through(host, 2);
		Set("refugeeChance", 0);
		Hero gunner = UnityEngine.Object.FindObjectsOfType<Hero>().Single();
		string ammo = Hud + "Bottom/Ammo Display/Text";
		// Ammo carries over: two normal shots (8 to 12 each against 15 hp) leave 04 of 06, then
		// one critical (16 or more) leaves 03.
		foreach ((int chance, string left) in new[] { (0, "04 / 06"), (100, "03 / 06") })
		{
			gunner.criticalChance = chance;
			Until(host, () => Enemies().Length > 0 && Enemies()[0].targetable);
			Enemy enemy = Enemies()[0];
			Tap(host, enemy);
			Until(host, () => enemy == null);
			Assert.Equal(left, Text(ammo));
		}
	}
}
