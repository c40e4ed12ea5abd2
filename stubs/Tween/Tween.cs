// Stand-in for iTween (renamed Tween in this project): MoveTo, MoveBy, FadeTo, ValueTo and Stop, run on scaled time by a component on the tweened object.
using System;
using System.Collections;
using UnityEngine;

public class Tween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutExpo
	}

	private enum Kind
	{
		Move,
		Fade,
		Value
	}

	private Kind kind;
	private float time;
	private float elapsed;
	private EaseType easeType;
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private float fromValue;
	private float toValue;
	private string onUpdate;
	private string onComplete;
	private GameObject onCompleteTarget;
	private bool stopped;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Tween tween = Create(target, Kind.Move, new Hashtable { { "time", time } });
		tween.fromPosition = target.transform.position;
		tween.toPosition = position;
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Tween tween = Create(target, Kind.Move, args);
		// The amount is added along world axes; iTween's MoveBy moves in the object's local space
		// unless told otherwise.
		Vector3 amount = new Vector3(GetFloat(args, "x", 0.0f), GetFloat(args, "y", 0.0f), GetFloat(args, "z", 0.0f));
		tween.fromPosition = target.transform.position;
		tween.toPosition = target.transform.position + amount;
	}

	// Like iTween, FadeTo colours renderers only; the UI objects the game fades carry none, so it only runs its time.
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		Create(target, Kind.Fade, new Hashtable { { "time", time } });
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Tween tween = Create(target, Kind.Value, args);
		tween.fromValue = GetFloat(args, "from", 0.0f);
		tween.toValue = GetFloat(args, "to", 0.0f);
		tween.onUpdate = args["onupdate"] as string;
	}

	public static void Stop(GameObject target)
	{
		foreach(Tween tween in target.GetComponents<Tween>())
		{
			tween.Finish();
		}
	}

	private static Tween Create(GameObject target, Kind kind, Hashtable args)
	{
		foreach(Tween running in target.GetComponents<Tween>())
		{
			if(running.kind == kind)
			{
				running.Finish();
			}
		}
		Tween tween = target.AddComponent<Tween>();
		tween.kind = kind;
		// Only time, easetype (as the enum, not as a name string), oncomplete and oncompletetarget
		// are read here; keys iTween honours, such as delay or oncompleteparams, are ignored.
		tween.time = GetFloat(args, "time", 1.0f);
		tween.easeType = args["easetype"] is EaseType ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = (args["oncompletetarget"] as GameObject) ?? target;
		return tween;
	}

	private static float GetFloat(Hashtable args, string key, float defaultValue)
	{
		return args[key] != null ? Convert.ToSingle(args[key]) : defaultValue;
	}

	private void Finish()
	{
		stopped = true;
		Destroy(this);
	}

	private void Update()
	{
		if(stopped)
		{
			return;
		}
		elapsed += Time.deltaTime;
		bool done = elapsed >= time;
		float t = done ? 1.0f : Ease(elapsed / time);
		switch(kind)
		{
		case Kind.Move:
			transform.position = fromPosition + (toPosition - fromPosition) * t;
			break;
		case Kind.Value:
			if(onUpdate != null)
			{
				gameObject.SendMessage(onUpdate, fromValue + (toValue - fromValue) * t);
			}
			break;
		}
		if(done)
		{
			Finish();
			if(onComplete != null)
			{
				onCompleteTarget.SendMessage(onComplete);
			}
		}
	}

	private float Ease(float t)
	{
		switch(easeType)
		{
		case EaseType.easeOutExpo:
			return 1.0f - (float)Math.Pow(2.0, -10.0 * t);
		default:
			return t;
		}
	}
}
