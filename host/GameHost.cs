using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// Plays Unity's part for the game: builds its scenes and prefabs, starts it, and taps, clicks, waits and looks as a player does.
public class GameHost
{
	// Unity builds plugins into "Assembly-CSharp-firstpass", where GameOps looks for the ad SDK: that name is the assembly of the plugins' stand-ins.
	static GameHost()
	{
		AppDomain.CurrentDomain.AssemblyResolve += (sender, request) => new AssemblyName(request.Name).Name == "Assembly-CSharp-firstpass" ? typeof(Heyzap.HeyzapAds).Assembly : null;
	}

	// Registers the scenes and prefabs, loads Title, waits (bounded) for the configuration, then goes to Menu as the title's tap does.
	public string Start()
	{
		// A start is a launch of the app: the loader runs again.
		typeof(Loader).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(TelnotixDataLoader).GetField("_config", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// The game's rewarded and interstitial ads are on again at a launch.
		foreach (string ads in new[] { "videoAdsEnabled", "interstitialAdsEnabled" })
		{
			typeof(Game).GetField(ads, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}
		Prefabs.Create();
		EngineHost.RegisterScene("Title", Scenes.Title);
		EngineHost.RegisterScene("Menu", Scenes.Menu);
		EngineHost.RegisterScene("Game", Scenes.Game);
		SceneManager.LoadScene("Title");
		Stopwatch watch = Stopwatch.StartNew();
		while (TelnotixDataLoader.config == null && watch.Elapsed.TotalSeconds < 30)
		{
			EngineHost.Frame();
			Thread.Sleep(5);
		}
		if (TelnotixDataLoader.config == null)
		{
			return "error: the configuration did not come";
		}
		SceneManager.LoadScene("Menu");
		EngineHost.Frame();
		return "ready";
	}

	// One command line; null for quit.
	public string Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1].Trim() : null;
		try
		{
			switch (words.Length > 0 ? words[0] : "")
			{
			case "quit":
				return null;
			case "click":
				return Click(argument ?? "");
			case "look":
				return Look(argument);
			case "wait":
				return Wait(float.Parse(argument, CultureInfo.InvariantCulture));
			case "tap":
				string[] xy = (argument ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				return Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
			default:
				return "unknown command: " + line.Trim() + " (click PATH, tap X Y, wait S, look [PATH], quit)";
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentNullException)
		{
			return "bad arguments: " + line.Trim();
		}
	}

	// Taps the button at PATH (from its scene root) as a finger does, when it can be tapped: pressed for about 0.2 s, the button answers the release.
	public string Click(string path)
	{
		GameObject obj = FindPath(path);
		string why = Unclickable(obj);
		if (why == null)
		{
			EventSystem.current.SetSelectedGameObject(obj);
			EngineHost.Advance(0.2f);
			why = Unclickable(obj);
		}
		if (why != null)
		{
			return "cannot click " + path + ": " + why;
		}
		First(obj.GetComponents<Button>()).onClick.Invoke();
		EngineHost.Frame();
		return "clicked " + path;
	}

	static string Unclickable(GameObject obj)
	{
		string why = obj == null ? "not found" : !obj.activeInHierarchy ? "inactive" : null;
		Button button = why == null ? First(obj.GetComponents<Button>()) : null;
		if (why == null)
		{
			why = button == null ? "no button" : !button.enabled ? "disabled" : !Interactable(button) ? "not interactable" : null;
		}
		GameObject cover = why == null ? Cover(obj, obj.transform.position) : null;
		return cover != null ? "covered by " + cover.name : why;
	}

	// Presses and releases the pointer at world point (x, y) on the game's shooting area.
	public string Tap(float x, float y)
	{
		PointerEvent area = null;
		foreach (GameObject root in EngineHost.RootObjects)
		{
			area = area ?? First(root.GetComponentsInChildren<PointerEvent>(true));
		}
		string why = area == null ? "no shooting area" : !area.gameObject.activeInHierarchy ? "inactive" : !area.enabled ? "disabled" : null;
		if (why != null)
		{
			return "cannot tap: the shooting area is " + (area == null ? "missing" : why);
		}
		GameObject cover = Cover(area.gameObject, new Vector3(x, y, 0));
		if (cover != null)
		{
			return "cannot tap: covered by " + cover.name;
		}
		Vector3 screen = new Vector3((x + 9.6f) * 100, (y + 5.4f) * 100, 0);
		EngineHost.MousePosition = screen;
		// The game reads the pointer in FixedUpdate (every 0.02 s): let one pass before the press and before the release.
		Frames(2);
		PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = screen };
		area.OnPointerDown(data);
		Frames(2);
		if (area != null)
		{
			area.OnPointerUp(data);
		}
		EngineHost.Frame();
		return "tapped " + Number(x) + " " + Number(y);
	}

	public string Wait(float seconds)
	{
		EngineHost.Advance(seconds);
		return "waited " + Number(seconds);
	}

	// Quits as Unity does: OnApplicationPause(true) and OnApplicationQuit on live objects, then PlayerPrefs.Save.
	public void Quit()
	{
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			foreach (string name in new[] { "OnApplicationPause", "OnApplicationQuit" })
			{
				MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				m?.Invoke(b, m.GetParameters().Length == 1 ? new object[] { true } : null);
			}
		}
		PlayerPrefs.Save();
	}

	// The screen: each active object under PATH (or every root), its world position, its text, and whether its button can be clicked.
	public string Look(string path = null)
	{
		StringBuilder screen = new StringBuilder();
		if (string.IsNullOrEmpty(path))
		{
			foreach (GameObject root in EngineHost.RootObjects)
			{
				Print(screen, root, 0);
			}
		}
		else
		{
			GameObject obj = FindPath(path);
			if (obj == null || !obj.activeInHierarchy)
			{
				return path + ": " + (obj == null ? "not found" : "inactive");
			}
			Print(screen, obj, 0);
		}
		return screen.ToString().TrimEnd('\n');
	}

	static void Print(StringBuilder screen, GameObject obj, int depth)
	{
		if (obj == null || !obj.activeSelf)
		{
			return;
		}
		Vector3 position = obj.transform.position;
		screen.Append(' ', depth * 2).Append(obj.name).Append(" (").Append(Number(position.x)).Append(", ").Append(Number(position.y)).Append(')');
		Text text = First(obj.GetComponents<Text>());
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			screen.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		}
		Button button = First(obj.GetComponents<Button>());
		if (button != null)
		{
			screen.Append(" [").Append(Unclickable(obj) ?? "click").Append(']');
		}
		screen.Append('\n');
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			Print(screen, obj.transform.GetChild(i).gameObject, depth + 1);
		}
	}

	// Walks existing children by name (Transform.Find would create missing ones); prefers an active match.
	static GameObject FindPath(string path)
	{
		string[] names = path.Split('/');
		List<Transform> matches = new List<Transform>();
		foreach (GameObject root in EngineHost.RootObjects)
		{
			if (root != null && root.name == names[0])
			{
				matches.Add(root.transform);
			}
		}
		for (int i = 1; i < names.Length; i++)
		{
			List<Transform> children = new List<Transform>();
			foreach (Transform parent in matches)
			{
				for (int c = 0; c < parent.childCount; c++)
				{
					Transform child = parent.GetChild(c);
					if (child != null && child.name == names[i])
					{
						children.Add(child);
					}
				}
			}
			matches = children;
		}
		foreach (Transform match in matches)
		{
			if (match.gameObject.activeInHierarchy)
			{
				return match.gameObject;
			}
		}
		return matches.Count > 0 ? matches[0].gameObject : null;
	}

	// As Unity's UI raycast: the topmost active image over the point drawn later in the canvas than obj and what it holds, which catches the pointer there.
	static GameObject Cover(GameObject obj, Vector3 point)
	{
		List<Transform> order = new List<Transform>();
		Drawn(obj.transform.root, order);
		GameObject cover = null;
		for (int i = order.IndexOf(obj.transform) + 1; i < order.Count; i++)
		{
			Image image = First(order[i].GetComponents<Image>());
			if (image != null && image.enabled && image.gameObject.activeInHierarchy && !order[i].IsChildOf(obj.transform) && Over(order[i], point))
			{
				cover = order[i].gameObject;
			}
		}
		return cover;
	}

	// The canvas's drawing order: each object before what it holds, later siblings over earlier ones.
	static void Drawn(Transform t, List<Transform> order)
	{
		order.Add(t);
		for (int i = 0; i < t.childCount; i++)
		{
			Drawn(t.GetChild(i), order);
		}
	}

	static bool Over(Transform t, Vector3 point)
	{
		Vector2 size = ((RectTransform)t).sizeDelta;
		Vector3 scale = t.lossyScale;
		return Mathf.Abs(point.x - t.position.x) * 2 < size.x * scale.x && Mathf.Abs(point.y - t.position.y) * 2 < size.y * scale.y;
	}

	// As Unity's Selectable: interactable, and no CanvasGroup above it says otherwise.
	static bool Interactable(Button button)
	{
		if (!button.interactable)
		{
			return false;
		}
		for (Transform t = button.transform; t != null; t = t.parent)
		{
			foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
			{
				if (!group.interactable)
				{
					return false;
				}
			}
		}
		return true;
	}

	static T First<T>(T[] list) where T : class
	{
		return list.Length > 0 ? list[0] : null;
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineHost.Frame();
		}
	}

	static string Number(float value)
	{
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
