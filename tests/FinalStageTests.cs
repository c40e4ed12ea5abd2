using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Stage 30, from Engage: the opening, the battle with the boss, and its defeat.
public class FinalStageTests
{
	// A save with stage 29 cleared (stage 30 unlocked), the menu tutorials, abilities and enemies already seen; `prepare` adds to it. Then Engage on stage 30.
	static GameHost Engage(Action prepare = null)
	{
		// State set on this first start is what the second start on the same prefs loads from the
		// save.
		string prefs = Play.NewPrefs();
		Play.Start(prefs);
		Data.tutorialTeamIntroduced = Data.tutorialUpgradeIntroduced = Data.objectiveIntroduced = true;
		Stage.Select(29);
		Stage.Clear(3);
		// Enemies 0 to 20 are introduced, while `i % 3` keeps the ability id among the first
		// three.
		for (int i = 0; i < 21; i++)
		{
			EnemyStatus.Introduce((Enemy.Id)i);
			Ability.Unlock((Ability.Id)(i % 3));
		}
		// Runs before `Data.Save`, so what `prepare` adds is in the save the stage loads.
		prepare?.Invoke();
		Data.Save();
		GameHost host = Play.Start(prefs);
		host.Click("Canvas/Map/Path/Stage 30/Badge", "Canvas/Window Stage Info/Button Engage");
		return host;
	}

	// Plays on, tapping each dialog through (noting who speaks) and noting the objects that came, until `done`.
	static void Until(GameHost host, Func<bool> done, List<string> speakers = null, HashSet<string> seen = null)
	{
		// The wait comes after each check, so `done` is tested before any more play.
		for (int i = 0; !done(); i++, host.Wait(0.25f))
		{
			// At 0.25 s a step, the run fails after 100 s of play.
			Assert.True(i < 400);
			// Read before the click, since the click moves the dialog on; null once no dialog is
			// running.
			string speaker = Dialog.IsComplete() ? null : Dialog.GetCharId().ToString();
			// Several lines can be tapped through in one step; each is noted with its speaker.
			while (host.Click("Canvas/Dialog Overlay(Clone)").StartsWith("clicked"))
			{
				speakers?.Add(speaker);
				speaker = Dialog.IsComplete() ? null : Dialog.GetCharId().ToString();
			}
			// Names are gathered every step, so objects that came and went before `done` still
			// count.
			seen?.UnionWith(EngineHost.RootObjects.Select(o => o.name));
		}
	}

	static void MaxGunner()
	{
		// Fifty level-ups over the five statuses: ten each.
		for (int i = 0; i < 50; i++)
		{
			HeroStatus.LevelUp(Hero.Id.Gunner, (HeroStatus.Status)(i % 5));
		}
	}

	static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
	}

	static Enemy[] Enemies()
	{
		return UnityEngine.Object.FindObjectsOfType<Enemy>();
	}

	static Boss BattleStart(GameHost host, List<string> speakers = null, HashSet<string> seen = null)
	{
		Boss boss = null;
		// The assignment in the lambda hands the found boss back once it starts its first Summon.
		Until(host, () => (boss = Find<Boss>()) != null && boss.action == Boss.Action.Summon, speakers, seen);
		return boss;
	}

	static void Bomb(GameHost host, float x, float y)
	{
		host.Click("Canvas/HUD/Bottom/Ability Display/Button Bomb");
		Assert.StartsWith("tapped", host.Tap(x, y));
		// Leaves time for the bomb to land before the HP is read.
		host.Wait(1.1f);
	}

	[Fact]
	public void OpeningPlaysItsScenesSkippingTheLinesOfHeroesNotInTheTeam()
	{
		GameHost host = Engage();
		List<string> speakers = new List<string>();
		HashSet<string> seen = new HashSet<string>();
		// During the Roar the field and the HUD are blocked by the cinematic.
		Until(host, () => Find<Boss>() != null && Find<Boss>().action == Boss.Action.Roar, speakers, seen);
		Assert.StartsWith("cannot tap", host.Tap(5.9f, 0.3f));
		foreach (string button in new[] { "Top/Button Items", "Bottom/Ability Display/Button Missile" })
		{
			Assert.EndsWith("covered by Cinematic Overlay(Clone)", host.Click("Canvas/HUD/" + button));
		}
		BattleStart(host, speakers, seen);

		// Only the gunner is in the team: the Sniper's and the Rocketeer's lines are skipped.
		Assert.Equal("Boss Gunner Boss Gunner Boss Boss Gunner Boss Boss Gunner", string.Join(" ", speakers));
		Assert.Empty(new[] { "Miniboss", "Icon Silence Left", "Icon Silence Right", "Icon Sweat", "Icon Surprise", "Effect Transform" }.Select(o => o + "(Clone)").Except(seen));
		// The Miniboss was seen in the opening but is gone once the battle starts.
		Assert.Null(GameObject.Find("Miniboss(Clone)"));
		Assert.Contains("\"NECROMANCER\"", host.Look("Canvas/HUD/Top/Boss Status"));
		host.Wait(1);
		Assert.Equal(1f, Find<HUD>().bossHpBar.fillAmount);
		Assert.StartsWith("tapped", host.Tap(5.9f, 0.3f));
	}

	[Fact]
	public void BossCastsInTurnAndShotsAndAbilitiesHitIt()
	{
		GameHost host = Engage(() =>
		{
			for (int i = 0; i < 10; i++)
			{
				HeroStatus.LevelUp(Hero.Id.Gunner, HeroStatus.Status.Damage);
			}
		});
		Boss boss = BattleStart(host);
		HUD hud = Find<HUD>();
		List<Boss.Action> casts = new List<Boss.Action> { boss.action };
		List<float> times = new List<float> { Time.time };
		boss.onCast += b => { casts.Add(b.action); times.Add(Time.time); };
		bool follows = true;
		// `follows` stays true only if every HP change is already on the bar when the event fires.
		boss.onHpChanged += hp => follows &= hud.bossHpBar.fillAmount == (float)hp / boss.maxHp;

		host.Wait(1);
		Bomb(host, 5.9f, -1f);
		float fill = hud.bossHpBar.fillAmount;
		// With 3000 max HP, a bomb of 300 would leave the bar at 0.9; compared to four decimals.
		Assert.Equal(1 - Ability.GetBombDamage() / 3000f, fill, 4);
		host.Tap(5.9f, 0.3f);
		HashSet<Enemy> summoned = new HashSet<Enemy>();
		// 30 steps of 0.25 s: 7.5 s of enemies gathered.
		for (int i = 0; i < 30; i++, host.Wait(0.25f))
		{
			summoned.UnionWith(Enemies());
		}
		// The six the boss summoned (not those a Summoner raised or an Adult left), then a tomb and its ghoul.
		Assert.Equal(6, summoned.Count(e => e.id >= Enemy.Id.Summoner && e.id < Enemy.Id.Ghoul && e.id != Enemy.Id.Child));
		Assert.NotNull(Find<Tomb>());
		Assert.Contains(summoned, e => e.id == Enemy.Id.Ghoul);

		// Stopped when Heal is due (at 16 s), the boss casts it once the Stop is over.
		host.Wait(4);
		host.Click("Canvas/HUD/Bottom/Ability Display/Button Stop");
		Until(host, () => casts.Count == 4);
		Assert.Equal(new[] { Boss.Action.Summon, Boss.Action.CallTomb, Boss.Action.Heal, Boss.Action.SpeedBoost }, casts);
		// The Stop pushes Heal more than 9 s past Call Tomb.
		Assert.True(times[2] - times[1] > 9);
		Assert.True(follows && hud.bossHpBar.fillAmount < fill);
	}

	[Fact]
	public void DefeatedBossEndsTheStageWithTheClosingScenesAndUnlocksSurvival()
	{
		GameHost host = Engage(MaxGunner);
		Boss boss = BattleStart(host);
		int gem = Data.GetGem(), gold = Data.GetGold();
		host.Wait(1);
		host.Click("Canvas/HUD/Bottom/Ability Display/Button Missile");
		Bomb(host, 5.9f, -1f);
		host.Tap(5.9f, 0.3f);
		// The boss stops being targetable once its HP is gone; the closing scenes follow.
		Until(host, () => !boss.targetable);
		Assert.Empty(Enemies());
		Assert.Null(Find<Tomb>());

		List<string> speakers = new List<string>();
		HashSet<string> seen = new HashSet<string>();
		Until(host, () => Find<Victory>() != null, speakers, seen);
		Assert.Equal("Gunner Sniper Rocketeer Soldier Gunner Soldier Rocketeer Gunner", string.Join(" ", speakers));
		Assert.Empty(new[] { "Sniper", "Rocketeer", "Squad 1", "Squad 2", "Squad 3" }.Select(o => o + "(Clone)").Except(seen));
		Assert.Empty(Enemies());
		// Squad 2 ends off the right edge of the screen.
		Assert.True(GameObject.Find("Squad 2(Clone)").transform.position.x > MainCamera.GetHalfWidth());

		Until(host, () => GameObject.Find("Window Summary(Clone)") != null);
		Assert.DoesNotContain("Gem", host.Look("Victory(Clone)"));
		Assert.Matches("Reward.*\n.*\"40,000\"", host.Look("Canvas/Window Summary(Clone)"));
		Assert.True(Stage.IsCleared(30));
		Assert.Equal(gem, Data.GetGem());
		host.Click("Canvas/Window Summary(Clone)/Button Ok");
		Until(host, () => host.Look("Canvas/Map/Path/Stage 31/Badge").Contains("[click]"));
		// At least, since other gold may also come in by then.
		Assert.True(Data.GetGold() >= gold + 40000);
	}

	// Killed in the middle of a Summon, the boss summons no more (its HP lowered on the prefab so one bomb does it).
	[Fact]
	public void SummonStopsWhenTheBossFalls()
	{
		GameHost host = Engage();
		// Set on the prefab before the battle starts, so the boss spawned from it has 100 HP.
		EngineHost.SetField(((GameObject)Resources.Load("Prefabs/Boss")).GetComponent<Boss>(), "_maxHp", 100);
		Boss boss = BattleStart(host);
		host.Wait(1);
		Bomb(host, 5.9f, -1f);
		Assert.False(boss.targetable);
		// Seven seconds on, nothing the cut-short Summon would have made has come.
		host.Wait(7);
		Assert.Empty(Enemies());
	}

	// With a cast every 2 s: a broken tomb raises no more ghouls and the next Call Tomb raises a new one; a standing one is healed, not doubled.
	[Fact]
	public void CallTombRaisesANewTombOnlyWhenTheLastOneIsBroken()
	{
		GameHost host = Engage(MaxGunner);
		EngineHost.SetField(((GameObject)Resources.Load("Prefabs/Boss")).GetComponent<Boss>(), "castInterval", 2f);
		BattleStart(host);
		Until(host, () => Find<Tomb>() != null);
		// The gunner is set on what stands at this point; the step waits for the tomb to go.
		host.Tap(0.5f, -1.8f);
		Until(host, () => Find<Tomb>() == null);
		// A tap on nothing: the gunner stops shooting.
		host.Tap(-5, 4.5f);
		// The ghouls that came before the second tomb; any new ghoul after it would fail the
		// check.
		Enemy[] ghouls = Enemies();
		Until(host, () => Find<Tomb>() != null);
		Assert.DoesNotContain(Enemies(), e => e.id == Enemy.Id.Ghoul && !ghouls.Contains(e));
		Tomb second = Find<Tomb>();
		// Four more casts at 2 s: the same tomb stands alone.
		host.Wait(8);
		Assert.Equal(new[] { second }, UnityEngine.Object.FindObjectsOfType<Tomb>());
	}
}
