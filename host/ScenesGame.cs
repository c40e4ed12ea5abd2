/*
 * Builds the Game scene and every prefab the scenes and Resources.Load ask for, all in code.
 * Prefabs.Create makes the prefabs through EngineHost.CreatePrefab, keeps the ones scenes need in
 * static fields, registers others under a Prefabs/ path for loading by name, and fills Game's
 * private nested Prefabs object by reflection. Scenes.Game then hands that object, the canvas, the
 * shooting area and the crosshair to the Game component, so Create has to run before the Game
 * scene loads. Most prefabs are either a bare root or a root with an LWF child holding its
 * animation.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The scene "Game", and the prefabs: those scenes hold and those Resources.Load gives (every other prefab is a blank placeholder).
static partial class Scenes
{
	/// <summary>
	/// Scene roots come first, then the canvas with the shooting area and HUD; Game is built last,
	/// so every reference it gets already exists.
	/// </summary>
	public static void Game()
	{
		Build.Camera();
		Build.Obj("Background", null);
		Build.Obj("Tower", null);
		Transform canvas = Build.Canvas();
		// Created before HUD, so in drawing order HUD and later canvas children come after it, and
		// GameHost.Tap refuses a tap under any of their active, enabled images.
		PointerEvent shootingArea = Build.Obj<PointerEvent>("Shooting Area", canvas);

		HUD hud = Build.Obj<HUD>("HUD", canvas);
		Transform top = Build.Obj("Top", hud.transform, 0, 470).transform;
		// HUD's public fields are assigned directly, while private fields elsewhere go through
		// Build.Set.
		hud.buttonPause = Build.Btn("Button Pause", top, -880, 0);
		Transform bossStatus = Build.Obj("Boss Status", top, 0, -30, false).transform;
		hud.textBossName = Build.Txt("Text Name", bossStatus);
		hud.bossHpBar = Build.Obj<Image>("Hp Bar", bossStatus, 0, -40);
		// The item buttons lie under "Button Items", which moves them out when it opens.
		hud.buttonItemList = new Button[4];
		// Slot 0 stays null, so item buttons are indexed by their number 1 to 3; each sits at x
		// 860 with its stock label 40 pixels lower.
		for (int i = 1; i < 4; i++)
		{
			hud.buttonItemList[i] = Build.Btn("Button Item " + i, top, 860, 0);
			Build.Txt("Text Stock", hud.buttonItemList[i].transform, "", 0, -40);
		}
		// Created after the items, so it comes later than each of them in drawing order.
		hud.buttonItems = Build.Btn("Button Items", top, 860, 0);
		Build.Obj("Selection", hud.buttonItems.transform);

		Transform bottom = Build.Obj("Bottom", hud.transform, 0, -470).transform;
		// Life and ammo labels each sit inside a grid layout group, at x -750 and -450 of the
		// bottom bar.
		hud.textLife = Build.Txt("Text", Build.Obj<GridLayoutGroup>("Life Display", bottom, -750, 0).transform);
		hud.textAmmo = Build.Txt("Text", Build.Obj<GridLayoutGroup>("Ammo Display", bottom, -450, 0).transform);
		Transform abilities = Build.Obj<HorizontalLayoutGroup>("Ability Display", bottom, 0, 0).transform;
		hud.buttonAbilityList = new Button[3];
		for (int i = 0; i < 3; i++)
		{
			// Buttons are named after Ability.Id values 0 to 2 and placed at x -150, 0 and 150;
			// each gets a Cooldown image child and an Ability component whose id is set by name.
			Button button = hud.buttonAbilityList[i] = Build.Btn("Button " + (Ability.Id)i, abilities, (i - 1) * 150, 0);
			Build.Obj<Image>("Cooldown", button.transform);
			Build.Set(button.gameObject.AddComponent<Ability>(), "id", (Ability.Id)i);
		}
		Transform stage = Build.Obj<HorizontalLayoutGroup>("Stage Display", bottom, 650, 0).transform;
		hud.textStage = Build.Txt("Text", stage);
		hud.progressBar = Build.Obj<Image>("Progress Bar", stage, 0, -40);
		// Unlike the menu's tutorials, both are created active.
		Build.Obj<TutorialTween>("Tutorial Ability", canvas);
		Build.Obj<TutorialTween>("Tutorial Shoot", canvas, 0, 200);

		Transform crosshair = Build.Obj("Crosshair", null, 0, 0, false).transform;
		// Crosshair and reload indicator are scene roots outside the canvas, so their positions
		// are world units; both start inactive.
		Transform reload = Build.Obj("Reload Indicator", null, -7.35f, 2.3f, false).transform;
		Game game = Build.Obj<Game>("Game", null);
		Build.Set(game, "prefabs", Prefabs.game);
		Build.Set(game, "canvas", canvas);
		Build.Set(game, "shootingArea", shootingArea);
		Build.Set(game, "crosshair", crosshair);
		// The reload loader is a child of the reload indicator, so it shows only while that root
		// is active.
		Build.Set(game, "lwfReload", Build.Lwf("LWF", reload, "reload indicator"));
	}
}

static class Prefabs
{
	public static GameObject audio;
	public static GameObject omniata;
	public static GameObject transition;
	public static GameObject windowAchievementUnlock;
	/// <summary>
	/// Holds an instance of Game's private nested Prefabs type, which cannot be named here, hence
	/// object.
	/// </summary>
	public static object game;

	/// <summary>
	/// Builds everything on each call; a second call replaces the static fields with new objects.
	/// </summary>
	public static void Create()
	{
		audio = With<Audio>(Make("Audio"));
		omniata = With<OmniataSDK.Omniata>(Make("Omniata"));
		transition = With<Transition>(Animated("Transition", "transition"));
		// Transition is both kept in a field for the scenes and registered for loading by name.
		Register("Transition", transition);

		// A null parent makes Build.Window return a fresh prefab root.
		windowAchievementUnlock = Build.Window("Window Achievement Unlock", null);
		Build.Obj<MultiImage>("Icon", windowAchievementUnlock.transform, -300, 0);
		Build.Txt("Text Title", windowAchievementUnlock.transform, "", 0, 30);
		Build.Txt("Text Reward", windowAchievementUnlock.transform, "", 0, -30);
		Register("Window Achievement Unlock", windowAchievementUnlock);
		Register("Window Summary", Build.Window("Window Summary", null, "Button Ok", "Button Extra Gold"));
		Register("Window Pause", Build.Window("Window Pause", null, "Button Resume", "Button Quit"));
		Register("Window Second Chance", Build.Window("Window Second Chance", null, "Button Yes", "Button Close"));
		foreach (string name in new[] { "Introduction", "New Enemy", "New Refugee", "New Ability" })
		{
			Register("Window " + name, Build.Window("Window " + name, null, "Button Ok"));
		}
		Register("Message Box", With<MessageBox>(Build.Window("Message Box", null, "Button Yes", "Button No")));
		// The extra Button lets GameHost.Click target the dialog overlay when no later image
		// covers it.
		Register("Dialog Overlay", With<Button>(Build.Overlay("Dialog Overlay", null)));
		Register("Cinematic Overlay", Build.Overlay("Cinematic Overlay", null));

		Register("Victory", VictoryPrefab());
		Register("Miniboss", Animated("Miniboss", "miniboss"));
		Register("Boss", With<Boss>(Animated("Boss", "boss")));
		Register("Tomb", With<Tomb>(Animated("Tomb", "tomb")));
		for (int i = 1; i <= 3; i++)
		{
			// All three squads share the one squad animation source.
			Register("Squad " + i, Animated("Squad " + i, "squad"));
		}
		Register("Robot", Animated("Robot", "robot", true));
		foreach (string name in new[] { "Stage Start", "Effect Transform", "Icon Silence Left", "Icon Silence Right", "Icon Sweat", "Icon Surprise" })
		{
			// Sources are the names lower-cased, so Effect Transform plays "effect transform",
			// once.
			Register(name, Animated(name, name.ToLower(), true));
		}
		game = GamePrefabs();
	}

	// Game's serialized Prefabs (a private nested class).
	static object GamePrefabs()
	{
		// The type is private and nested, so it is found by name and created through its
		// non-public constructor.
		Type type = typeof(Game).GetNestedType("Prefabs", BindingFlags.NonPublic);
		object prefabs = Activator.CreateInstance(type, true);
		// GetField with no flags finds public fields only, so each name passed below must match a
		// public field of that nested type.
		Action<string, GameObject> set = (field, value) => type.GetField(field).SetValue(prefabs, value);
		set("gunner", HeroPrefab(Hero.Id.Gunner));
		set("sniper", HeroPrefab(Hero.Id.Sniper));
		set("rocketeer", HeroPrefab(Hero.Id.Rocketeer));
		set("enemy", With<Enemy>(Animated("Enemy", "")));
		set("refugee", With<Refugee>(Animated("Refugee", "")));
		set("bullet", With<Bullet>(Make("Bullet")));
		set("rocket", With<Rocket>(Make("Rocket")));
		set("rocketExplosion", Animated("Rocket Explosion", "rocket explosion", true));
		set("bombCursor", Make("Bomb Cursor"));
		set("bomb", Animated("Bomb", "bomb"));
		set("bombExplosion", Animated("Bomb Explosion", "bomb explosion", true));
		GameObject missile = Animated("Missile", "missile", true);
		// The missile's rocket and smoke prefabs are held only by its Missile component and are
		// not registered by name.
		Build.Set(missile.AddComponent<Missile>(), "rocketPrefab", Make("Missile Rocket"));
		Build.Set(missile.GetComponent<Missile>(), "smokePrefab", Animated("Smoke", "smoke", true));
		set("missile", missile);
		set("blood", Animated("Blood", "", true));
		set("label", Animated("Label", "", true));
		set("effectHit", Animated("Effect Hit", "effect hit", true));
		foreach (string name in new[] { "Gold Drop", "Gold Reward" })
		{
			// Gold Drop becomes the prefab Effect Gold Drop with source "effect gold drop" and
			// fills field effectGoldDrop; each gets a Text child.
			GameObject effect = Animated("Effect " + name, "effect " + name.ToLower(), true);
			Build.Txt("Text", effect.transform);
			set("effect" + name.Replace(" ", ""), effect);
		}
		// A window prefab with no buttons, holding an image and a text.
		GameObject dialogBox = Build.Window("Dialog Box", null);
		Build.Obj<MultiImage>("Image", dialogBox.transform, -100, 0);
		Build.Txt("Text", dialogBox.transform);
		set("dialogBox", dialogBox);
		set("overlay", Build.Overlay("Overlay", null));
		set("iconFinger", Make("Icon Finger"));
		return prefabs;
	}

	// A hero: the Hero component with its id, its upper and lower body animations, its shooting spot and its reload bar.
	static GameObject HeroPrefab(Hero.Id id)
	{
		// Sources number heroes from 1: an id of value 0 uses "hero 1 lower", value 1 uses "hero 2
		// lower".
		int number = (int)id + 1;
		GameObject root = Make(id.ToString());
		Hero hero = root.AddComponent<Hero>();
		Build.Set(hero, "_id", id);
		Build.Set(hero, "lowerLwfObject", Build.Lwf("Lower", root.transform, "hero " + number + " lower"));
		// The Gunner's upper body is loaded by Hero.Awake with his weapon.
		LWFLoader upper = Build.Lwf("Upper", root.transform, id == Hero.Id.Gunner ? "" : "hero " + number + " upper");
		Build.Set(hero, "upperLwfObject", upper);
		// A child of the upper body, so it moves with that loader's transform.
		Build.Set(hero, "shootingSpot", Build.Obj("Shooting Spot", upper.transform, 0.9f, 0.15f).transform);
		// The reload bar starts inactive, 1.2 units above the hero root.
		Build.Set(hero, "reloadLwfObject", Build.Lwf("Reload", root.transform, "hero reload", false, 0, 1.2f, false));
		return root;
	}

	static GameObject VictoryPrefab()
	{
		GameObject root = Make("Victory");
		Victory victory = root.AddComponent<Victory>();
		Build.Set(victory, "lwfBadge", Build.Lwf("Badge", root.transform, "victory badge"));
		Build.Set(victory, "lwfShine", Build.Lwf("Shine", root.transform, "victory shine"));
		LWFObject[] gems = new LWFObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Three gem animations start inactive at x -1.2, 0 and 1.2, one unit below the root.
			gems[i] = Build.Lwf("Gem " + (i + 1), root.transform, "victory gem", false, (i - 1) * 1.2f, -1, false);
		}
		Build.Set(victory, "lwfGemList", gems);
		return root;
	}

	// A prefab whose animation is its "LWF" child; playOnce: it removes itself when the animation completes.
	static GameObject Animated(string name, string source, bool playOnce = false)
	{
		GameObject root = Make(name);
		Build.Lwf("LWF", root.transform, source, playOnce);
		return root;
	}

	static GameObject Make(string name)
	{
		return EngineHost.CreatePrefab(name);
	}

	static GameObject With<T>(GameObject prefab) where T : Component
	{
		// Returns the prefab, not the component, so the call can nest inside Register or a field
		// setter.
		prefab.AddComponent<T>();
		return prefab;
	}

	static void Register(string name, GameObject prefab)
	{
		// Names get the Prefabs/ prefix, so Register("Boss", ...) is found as Prefabs/Boss.
		EngineHost.RegisterPrefab("Prefabs/" + name, prefab);
	}
}
