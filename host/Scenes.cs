/*
 * Builds the Title and Menu scenes in code through the Build helpers, which create named
 * GameObjects, attach components and fill serialized fields by name. Each scene starts with a
 * camera and a canvas and then lays out children at local positions, so a child's coordinates are
 * relative to its parent. Window and Overlay make a registered prefab root when parent is null and
 * an inactive child of parent otherwise, so one helper serves both prefabs and in-scene windows.
 * Menu fills a ten-slot window array indexed by UI.WindowId and hands it to the UI component. Both
 * scenes read Prefabs fields, so Prefabs.Create must run before either is built, as GameHost.Start
 * does.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// What the Unity editor held: the helpers that build objects, and the scenes "Title" and "Menu".
// Under a canvas (scale 0.01) positions are in pixels, elsewhere in world units (100 pixels each).
static class Build
{
	/// <summary>
	/// Parents with worldPositionStays false, so x and y become the local position in the parent's
	/// space; with a null parent the object is a scene root and x, y are world units.
	/// </summary>
	public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		GameObject obj = new GameObject(name);
		if (parent != null)
		{
			obj.transform.SetParent(parent, false);
		}
		obj.transform.localPosition = new Vector3(x, y, 0);
		// Deactivation comes after parenting and positioning, so an inactive object already sits
		// in its final place; GameHost.Look skips it and Click refuses it until something
		// activates it.
		if (!active)
		{
			obj.SetActive(false);
		}
		return obj;
	}

	/// <summary>
	/// Returns the added component rather than the object, so callers can chain on it and reach the
	/// object through gameObject.
	/// </summary>
	public static T Obj<T>(string name, Transform parent, float x = 0, float y = 0, bool active = true) where T : Component
	{
		return Obj(name, parent, x, y, active).AddComponent<T>();
	}

	public static Button Btn(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		return Obj<Button>(name, parent, x, y, active);
	}

	public static Text Txt(string name, Transform parent, string text = "", float x = 0, float y = 0)
	{
		// Labels are always created active; with the default empty text, GameHost.Look prints no
		// quoted text for them until the game writes one.
		Text label = Obj<Text>(name, parent, x, y);
		label.text = text;
		return label;
	}

	// An LWF animation; playOnce: its "complete" removes its parent (LWFLoader).
	public static LWFLoader Lwf(string name, Transform parent, string source, bool playOnce = false, float x = 0, float y = 0, bool active = true)
	{
		LWFLoader lwf = Obj<LWFLoader>(name, parent, x, y, active);
		// Source and playOnce go into the loader's fields by name rather than through a
		// constructor.
		Set(lwf, "source", source);
		Set(lwf, "playOnce", playOnce);
		return lwf;
	}

	// A window as WindowTween shows it: a CanvasGroup, inactive at first, with its buttons.
	public static GameObject Window(string name, Transform parent, params string[] buttons)
	{
		// A null parent makes the window a prefab root from EngineHost.CreatePrefab, whose active
		// state this helper leaves untouched; only in-scene windows are deactivated here.
		GameObject window = parent == null ? EngineHost.CreatePrefab(name) : Obj(name, parent, active: false);
		window.AddComponent<CanvasGroup>();
		window.AddComponent<WindowTween>();
		// Buttons stack downward from y -300 in 100-pixel steps, so three buttons land at -300,
		// -400 and -500 relative to the window.
		float y = -300;
		foreach (string button in buttons)
		{
			Btn(button, window.transform, 0, y);
			y -= 100;
		}
		return window;
	}

	// A full-screen overlay (a prefab, or inactive under parent until shown): its image catches the pointer over what is drawn before it.
	public static GameObject Overlay(string name, Transform parent)
	{
		GameObject overlay = parent == null ? EngineHost.CreatePrefab(name) : Obj(name, parent, active: false);
		overlay.AddComponent<Image>();
		// Matches Build.Canvas's size: at the canvas's 0.01 scale the overlay is 19.2 by 10.8
		// world units, so GameHost.Over finds any point with |x| < 9.6 and |y| < 5.4 over it.
		overlay.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
		return overlay;
	}

	public static Transform Camera()
	{
		// The MainCamera tag lets Camera.main find it; z -10 puts it in front of the z 0 plane
		// every built object sits on.
		Camera camera = Obj<Camera>("Main Camera", null);
		camera.gameObject.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		return camera.transform;
	}

	public static Transform Canvas(Transform parent = null)
	{
		Transform canvas = Obj("Canvas", parent).transform;
		// The 0.01 scale turns the pixel positions of children into world units: a child at local
		// x 600 sits at world x 6.
		canvas.localScale = new Vector3(0.01f, 0.01f, 1);
		canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
		return canvas;
	}

	/// <summary>
	/// Field names are plain strings, so renaming a field in a game class means changing the
	/// matching string here too.
	/// </summary>
	public static void Set(object target, string field, object value)
	{
		EngineHost.SetField(target, field, value);
	}
}

static partial class Scenes
{
	/// <summary>
	/// Holds only a camera, a Loader wired to two of the Prefabs fields, and a start button;
	/// GameHost.Start waits for TelnotixDataLoader.config and then loads Menu itself.
	/// </summary>
	public static void Title()
	{
		Build.Camera();
		Loader loader = Build.Obj<Loader>("Loader", null);
		Build.Set(loader, "audioPrefab", Prefabs.audio);
		Build.Set(loader, "omniataPrefab", Prefabs.omniata);
		// The title screen: a tap anywhere goes to the menu.
		Build.Btn("Button Start", Build.Canvas()).onClick.AddListener(() => SceneManager.LoadScene("Menu"));
	}

	public static void Menu()
	{
		Build.Camera();
		Transform canvas = Build.Canvas();
		// The UI component sits on the canvas itself and gets its references at the end of this
		// method, once every window exists.
		UI ui = canvas.gameObject.AddComponent<UI>();

		// The map: its left edge at x 0, 200 pixels between stages.
		Transform map = Build.Obj("Map", canvas).transform;
		map.GetComponent<RectTransform>().sizeDelta = new Vector2(6400, 1080);
		Transform path = Build.Obj("Path", map).transform;
		// Stages 1 to 31 lie 200 pixels apart and alternate below and above the line: Stage 1 at
		// (200, -150), Stage 2 at (400, 150).
		for (int i = 1; i <= 31; i++)
		{
			Transform stage = Build.Obj("Stage " + i, path, i * 200, i % 2 == 0 ? 150 : -150).transform;
			Build.Btn("Badge", stage).gameObject.AddComponent<MultiImage>();
			// Stages 30 and 31 get a badge only, with no number label or gem slots.
			if (i < 30)
			{
				Build.Txt("Text", stage, "" + i).gameObject.AddComponent<Outline>();
				Transform gems = Build.Obj("Gem Display", stage, 0, -70).transform;
				for (int j = 1; j <= 3; j++)
				{
					// Gems j 1 to 3 sit at x -40, 0 and 40 inside a display placed 70 pixels below
					// the badge.
					Build.Obj("Gem " + j, gems, (j - 2) * 40, 0);
				}
			}
		}

		Transform top = Build.Obj("Top Menu", canvas, 0, 480).transform;
		string[] displays = { "Gold Display", "Gem Display", "Achievement Display" };
		for (int i = 0; i < displays.Length; i++)
		{
			// Displays are spaced 400 pixels apart from x -600: gold at -600, gems at -200,
			// achievements at 200, each with its text inside a Container child.
			Transform container = Build.Obj("Container", Build.Obj(displays[i], top, -600 + i * 400, 0).transform).transform;
			Build.Txt("Text", container).gameObject.AddComponent<NumberAnimator>();
		}
		Build.Btn("Button Add Gold", top, -350, 0);
		Build.Btn("Button Settings", top, 880, 0);

		Transform navigation = Build.Obj("Navigation", canvas, 0, -460).transform;
		string[] menus = { "Team", "Upgrades", "Shop", "Journal", "Achievements" };
		for (int i = 0; i < menus.Length; i++)
		{
			Button button = Build.Btn("Button " + menus[i], navigation, -600 + i * 300, 0);
			// Navigation buttons sit 300 pixels apart from x -600 to 600, each holding an inactive
			// Notification at its upper right.
			Build.Obj("Notification", button.transform, 60, 60, false);
		}

		Transform teamStatus = Build.Obj("Team Status", canvas, -800, -250).transform;
		// The loop starts at 1, so only Hero.Id values 1 and 2 get a status slot, named after the
		// enum and 150 pixels apart.
		for (int i = 1; i < 3; i++)
		{
			Transform hero = Build.Obj(((Hero.Id)i).ToString(), teamStatus, (i - 1) * 150, 0).transform;
			Build.Obj("Disabled", hero);
			Build.Obj("Locked", hero);
			Build.Txt("Text Locked", hero, "LOCKED");
			Build.Txt("Text Time", hero);
			Build.Txt("Text Ready", hero, "READY");
		}
		Build.Btn("Button Cheat", canvas, -900, 480);

		// Built before the windows, so in GameHost.Cover's drawing order this overlay can cover
		// the map, menus and status above, never the windows after it.
		GameObject overlay = Build.Overlay("Overlay", canvas);
		// Ten slots indexed by UI.WindowId values; any slot no line below assigns stays null.
		GameObject[] windowList = new GameObject[10];
		GameObject team = windowList[(int)UI.WindowId.Team] = Build.Window("Window Team", canvas, "Button Close");
		Build.Set(team.AddComponent<WindowTeam>(), "tutorial", Tutorial(team.transform, 0, -150));
		GameObject upgrades = windowList[(int)UI.WindowId.Upgrades] = Build.Window("Window Upgrades", canvas, "Button Close");
		Build.Set(upgrades.AddComponent<WindowUpgrades>(), "tutorial", Tutorial(upgrades.transform, 0, -150));
		GameObject shop = windowList[(int)UI.WindowId.Shop] = Build.Window("Window Shop", canvas, "Button Close");
		WindowShop windowShop = shop.AddComponent<WindowShop>();
		Build.Set(windowShop, "overlay", Build.Overlay("Overlay", shop.transform));
		// The shop's overlay and claim window are children of the shop window, and the claim
		// window, built after the overlay, is drawn over it.
		GameObject claim = Build.Window("Window Claim", shop.transform, "Button Close");
		Transform content = Build.Obj("Content", claim.transform).transform;
		Build.Txt("Text", content);
		Build.Obj<MultiImage>("Icon", content, 0, 150);
		Build.Set(windowShop, "windowClaim", claim);
		windowList[(int)UI.WindowId.Journal] = Build.Window("Window Journal", canvas, "Button Close");
		windowList[(int)UI.WindowId.Journal].AddComponent<WindowJournal>();
		windowList[(int)UI.WindowId.Achievements] = Build.Window("Window Achievements", canvas, "Button Close", "Button Prev", "Button Next", "Button Claim");
		windowList[(int)UI.WindowId.Achievements].AddComponent<WindowAchievements>();
		GameObject stageInfo = windowList[(int)UI.WindowId.StageInfo] = Build.Window("Window Stage Info", canvas, "Button Close", "Button Engage");
		WindowStageInfo windowStageInfo = stageInfo.AddComponent<WindowStageInfo>();
		Build.Set(windowStageInfo, "transitionPrefab", Prefabs.transition);
		Build.Set(windowStageInfo, "tutorial", Tutorial(stageInfo.transform, -500, 0));
		Build.Set(windowStageInfo, "overlay", Build.Overlay("Overlay", stageInfo.transform));
		// Stage Info's tutorial, overlay and skip window are built in that order, so the skip
		// window is drawn above the overlay.
		Build.Set(windowStageInfo, "windowSkip", Build.Window("Window Skip", stageInfo.transform, "Button Close", "Button Ads", "Button Gold", "Button Gold Disabled"));
		windowList[(int)UI.WindowId.Settings] = Build.Window("Window Settings", canvas, "Button Close", "Button Confirm", "Button Title");
		windowList[(int)UI.WindowId.NewHero] = Build.Window("Window New Hero", canvas, "Button Close");
		windowList[(int)UI.WindowId.Completion] = Build.Window("Window Completion", canvas, "Button Close");
		windowList[(int)UI.WindowId.Rating] = Build.Window("Window Rating", canvas, "Button Close", "Button Yes");

		GameObject cheatSheet = Build.Obj("Cheat Sheet", canvas, active: false);
		cheatSheet.AddComponent<CheatSheet>();
		// References are set only after every window and tutorial exists, since Tutorial and
		// Overlay create the objects they return.
		Build.Set(ui, "windowList", windowList);
		Build.Set(ui, "canvas", canvas);
		Build.Set(ui, "overlay", overlay);
		Build.Set(ui, "cheatSheet", cheatSheet);
		Build.Set(ui, "transitionPrefab", Prefabs.transition);
		Build.Set(ui, "windowAchievementUnlockPrefab", Prefabs.windowAchievementUnlock);
		// Both tutorials sit at the x of the Team and Upgrades navigation buttons (-600 and -300),
		// 130 pixels above the bar at -460.
		Build.Set(ui, "tutorialTeam", Tutorial(canvas, -600, -330, "Tutorial Team"));
		Build.Set(ui, "tutorialUpgrades", Tutorial(canvas, -300, -330, "Tutorial Upgrades"));
	}

	// A tutorial pointer (TutorialTween), hidden until the tutorial shows it.
	static GameObject Tutorial(Transform parent, float x, float y, string name = "Tutorial")
	{
		// Returns the GameObject rather than the TutorialTween component; callers store it in
		// fields by name.
		return Build.Obj<TutorialTween>(name, parent, x, y, false).gameObject;
	}
}
