/*
 * Runs one refugee walking left, whom any positive damage kills at once. The stun and stop timers
 * only freeze movement. Update picks the animation every frame, stop before stun before move, and
 * Play skips a label that is already showing. Unlike Enemy, Move itself checks for a freeze or
 * death.
 */
using UnityEngine;

public class Refugee : Target, ITarget
{
	public event System.Action<Refugee> onDead;

	public enum Id
	{
		Normal,
		Super
	}

	private Id _id;
	private bool dead;
	private float speed;
	private float speedMultiplier;
	private float stunTime;
	private float stopTime;
	private string label;
	private LWFLoader lwf;

	public void Initialize(Id id)
	{
		_id = id;
		dead = false;
		speed = RefugeeStatus.GetSpeed(id);
		size = RefugeeStatus.GetSize(id);
		speedMultiplier = 1.0f;
		lwf = transform.FindChild("LWF").GetComponent<LWFLoader>();
		lwf.Load("refugee " + (int)id);
		// On a fresh refugee the label is null, so this call starts the move animation.
		Play("move");
	}

	private void Update()
	{
		if (dead)
		{
			return;
		}

		if (stunTime > 0.0f)
		{
			stunTime -= Time.deltaTime;
		}

		if (stopTime > 0.0f)
		{
			stopTime -= Time.deltaTime;
		}

		if (stopTime > 0.0f)
		{
			Play("stop");
		}
		else if (stunTime > 0.0f)
		{
			Play("stun");
		}
		else
		{
			Play("move");
		}
	}

	private void Play(string value)
	{
		if (label != value)
		{
			label = value;
			lwf.GotoAndPlayMovie("_root.mc", value, false);
		}
	}

	public void Move()
	{
		if (dead || IsStunned() || IsStopped())
		{
			return;
		}

		transform.position += new Vector3(-speed * speedMultiplier, 0.0f, 0.0f);
	}

	public bool GoalReached()
	{
		return transform.position.x <= -MainCamera.GetHalfWidth() + 2.0f;
	}

	public void SetDepth(float y)
	{
		lwf.sortingOrder = (int)(y * -100);
	}

	/// <summary>
	/// There is no duration: the multiplier stays until SpeedUp is called again, for example
	/// SpeedUp(1) to restore the normal pace.
	/// </summary>
	public void SpeedUp(float multiplier)
	{
		speedMultiplier = multiplier;
	}

	// A refugee has no health to restore: any hit kills.
	public void IncreaseHp(int value)
	{
	}

	public void ReduceHp(int value)
	{
		// Zero or negative values leave the refugee alive.
		if (value > 0)
		{
			Kill();
		}
	}

	public void Kill()
	{
		if (!dead)
		{
			dead = true;
			Play("die");

			if (onDead != null)
			{
				onDead(this);
			}
		}
	}

	public void Stun(float duration)
	{
		if (!dead)
		{
			stunTime = Mathf.Max(stunTime, duration);
		}
	}

	public void Stop(float duration)
	{
		if (!dead)
		{
			stopTime = Mathf.Max(stopTime, duration);
		}
	}

	public bool IsStunned()
	{
		return !dead && stunTime > 0.0f;
	}

	public bool IsStopped()
	{
		return !dead && stopTime > 0.0f;
	}

	public int lifeReward
	{
		get
		{
			return RefugeeStatus.GetLifeReward(_id);
		}
	}

	public float goldPercentageReward
	{
		get
		{
			return RefugeeStatus.GetGoldPercentageReward(_id);
		}
	}

	public int bloodType
	{
		get
		{
			return 1;
		}
	}

	public bool targetable
	{
		get
		{
			return !dead && transform.position.x < MainCamera.GetHalfWidth();
		}
	}
}
