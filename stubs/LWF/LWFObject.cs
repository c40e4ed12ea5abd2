// Stand-in for LWF's Unity renderer (LWFObject, LWF.Movie, LWF.Button): plays placeholder timelines and raises their events.
// Asset (the art is missing): "LWFAssets/<name>.swf/<name>" read through SetLoader's data loader, plain UTF-8 text,
// one entry per line, '#' starts a comment, times in seconds:
//   label <label> <seconds> [loop]     a label and its length; "loop" = it repeats (events re-raised each cycle)
//   event <label> <seconds> <event>    while <label> plays, at that time into it, raise <event> to its handlers
//   play <label>                       what Load() plays first; default: the first label
// A label without "loop" holds at its end. Movie names ("mc", "_root.mc") are ignored: there is one timeline.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace LWF
{
	public class Movie
	{
	}

	public class Button
	{
	}
}

public class LWFObject : MonoBehaviour
{
	private class Label
	{
		public float length;
		public bool loop;
		public List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
	}

	private class Handler
	{
		public int id;
		public Action<LWF.Movie, LWF.Button> handler;
	}

	private static Func<string, byte[]> dataLoader;

	private Dictionary<string, Label> labels;
	private string playLabel;
	private Label current;
	private float position;
	private bool paused;
	private int generation;
	private string pendingLabel;
	private bool pendingStop;
	private Dictionary<string, List<Handler>> handlers = new Dictionary<string, List<Handler>>();
	private Dictionary<string, int> nextHandlerId = new Dictionary<string, int>();

	public int sortingOrder { get; set; }
	public string sortingLayerName { get; set; }

	public static void SetLoader(Func<string, byte[]> lwfDataLoader, Func<string, Texture2D> textureLoader, Action<Texture2D> textureUnloader)
	{
		dataLoader = lwfDataLoader;
	}

	public void Load(string path)
	{
		byte[] bytes = dataLoader != null ? dataLoader(path) : null;
		labels = null;
		playLabel = null;
		Play(null);
		if(bytes == null)
		{
			return;
		}
		labels = new Dictionary<string, Label>();
		foreach(string rawLine in Encoding.UTF8.GetString(bytes).Split('\n'))
		{
			string line = rawLine;
			int comment = line.IndexOf('#');
			if(comment >= 0)
			{
				line = line.Substring(0, comment);
			}
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length >= 3 && words[0] == "label")
			{
				labels[words[1]] = new Label {
					length = float.Parse(words[2], CultureInfo.InvariantCulture),
					loop = words.Length > 3 && words[3] == "loop"
				};
				if(playLabel == null)
				{
					playLabel = words[1];
				}
			}
			else if(words.Length >= 4 && words[0] == "event" && labels.ContainsKey(words[1]))
			{
				labels[words[1]].events.Add(new KeyValuePair<float, string>(float.Parse(words[2], CultureInfo.InvariantCulture), words[3]));
			}
			else if(words.Length >= 2 && words[0] == "play")
			{
				playLabel = words[1];
			}
		}
		foreach(Label label in labels.Values)
		{
			label.events.Sort((a, b) => a.Key.CompareTo(b.Key));
		}
		if(pendingStop)
		{
			Play(null);
		}
		else
		{
			Play(pendingLabel ?? playLabel);
		}
		pendingLabel = null;
		pendingStop = false;
	}

	public int AddEventHandler(string eventName, Action<LWF.Movie, LWF.Button> eventHandler, Action<LWFObject> unused = null)
	{
		if(!handlers.ContainsKey(eventName))
		{
			handlers[eventName] = new List<Handler>();
			nextHandlerId[eventName] = 0;
		}
		int id = nextHandlerId[eventName]++;
		handlers[eventName].Add(new Handler { id = id, handler = eventHandler });
		return id;
	}

	public void RemoveEventHandler(string eventName, int id)
	{
		if(handlers.ContainsKey(eventName))
		{
			handlers[eventName].RemoveAll(h => h.id == id);
		}
	}

	public void ClearEventHandler(string eventName)
	{
		if(handlers.ContainsKey(eventName))
		{
			handlers[eventName].Clear();
		}
	}

	// Before anything is loaded the request waits for Load, as LWF's movie load handlers do.
	public void GotoAndPlayMovie(string instanceName, string label, bool immortal)
	{
		if(labels == null)
		{
			pendingLabel = label;
			pendingStop = false;
			return;
		}
		Play(label);
	}

	public void GotoAndStopMovie(string instanceName, int frame, bool immortal)
	{
		if(labels == null)
		{
			pendingLabel = null;
			pendingStop = true;
			return;
		}
		Play(null);
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	private void Play(string label)
	{
		generation++;
		current = (label != null && labels != null && labels.ContainsKey(label)) ? labels[label] : null;
		position = 0.0f;
	}

	protected void LateUpdate()
	{
		Label label = current;
		if(label == null || paused)
		{
			return;
		}
		int playing = generation;
		float end = position + Time.unscaledDeltaTime;
		while(true)
		{
			bool reachedEnd = end >= label.length;
			float limit = reachedEnd ? label.length : end;
			foreach(var e in label.events)
			{
				if(e.Key >= position && (e.Key < limit || reachedEnd))
				{
					Raise(e.Value);
					if(generation != playing || paused || this == null)
					{
						return;
					}
				}
			}
			if(!reachedEnd)
			{
				position = end;
				return;
			}
			if(!label.loop || label.length <= 0.0f)
			{
				current = null;
				return;
			}
			end -= label.length;
			position = 0.0f;
		}
	}

	private void Raise(string eventName)
	{
		if(!handlers.ContainsKey(eventName))
		{
			return;
		}
		foreach(Handler h in handlers[eventName].ToArray())
		{
			h.handler(new LWF.Movie(), null);
		}
	}
}
