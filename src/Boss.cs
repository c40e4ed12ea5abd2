/*
 * Runs the boss: a fixed cycle of abilities started by Cast, health with change and death events,
 * and stun and stop timers counted down in Update. Each Cast takes the next ability from castOrder
 * and sets it as the action. It then raises onCast with the boss, so listeners can read the
 * summon, tomb, heal and speed-up settings from its getters. It goes back to Idle two seconds
 * later and schedules the next Cast. Setting action plays the animation labelled with the action's
 * lowercase name. Reaching zero HP cancels every pending Invoke, so no cast or return to Idle
 * follows death.
 */
using UnityEngine;

public class Boss : Target, ITarget
{
	public event System.Action<int> onHpChanged;
	public event System.Action<Boss> onCast;
	public event System.Action<Boss> onDead;

	public enum Action
	{
		Idle,
		Roar,
		Summon,
		CallTomb,
		Heal,
		SpeedBoost
	}

	/// <summary>
	/// Roar is not in this cycle, so Cast never picks it. castIndex walks the array and wraps:
	/// after SpeedBoost (index 3) it returns to Summon (index 0).
	/// </summary>
	private static readonly Action[] castOrder = { Action.Summon, Action.CallTomb, Action.Heal, Action.SpeedBoost };

	[SerializeField]
	private int _maxHp = 3000;
	[SerializeField]
	private float castInterval = 8.0f;
	[SerializeField]
	private int summonCount = 6;
	[SerializeField]
	private float summonInterval = 1.5f;
	[SerializeField]
	private int tombHp = 300;
	[SerializeField]
	private Vector2 tombSize = new Vector2(1.2f, 1.4f);
	[SerializeField]
	private float tombRange = 0.4f;
	[SerializeField]
	private float tombInterval = 4.0f;
	[SerializeField]
	private float healAmount = 0.3f;
	[SerializeField]
	private float speedUpMultiplier = 2.0f;
	[SerializeField]
	private float speedUpDuration = 3.0f;

	private Action _action;
	private int _hp;
	private int castIndex;
	private float stunTime;
	private float stopTime;
	private LWFObject lwf;

	private void Awake()
	{
		_hp = _maxHp;
		// The boss uses a fixed hit-box size, while Enemy reads its size from EnemyStatus.
		size = new Vector2(2.0f, 3.0f);
		lwf = transform.FindChild("LWF").GetComponent<LWFObject>();
		_action = Action.Idle;
	}

	private void Update()
	{
		if (stunTime > 0.0f)
		{
			stunTime -= Time.deltaTime;
		}

		if (stopTime > 0.0f)
		{
			stopTime -= Time.deltaTime;
		}
	}

	// Casts the next ability in turn, then the one after it every castInterval seconds (later while stunned or stopped).
	public void Cast()
	{
		if (IsDead())
		{
			return;
		}

		if (IsStunned() || IsStopped())
		{
			// Retries in half-second steps. castIndex is left untouched, so the delayed cast is
			// still the ability that was due.
			Invoke("Cast", 0.5f);
			return;
		}

		action = castOrder[castIndex];
		castIndex = (castIndex + 1) % castOrder.Length;

		if (onCast != null)
		{
			onCast(this);
		}

		Invoke("Idle", 2.0f);
		Invoke("Cast", castInterval);
	}

	private void Idle()
	{
		if (!IsDead())
		{
			action = Action.Idle;
		}
	}

	public void SetDepth(float y)
	{
		// A target lower on screen draws in front: y = 1.5 gives order -150, and y = -2 gives 200.
		lwf.sortingOrder = (int)(y * -100);
	}

	public string GetName()
	{
		return "NECROMANCER";
	}

	public int GetSummonCount()
	{
		return summonCount;
	}

	public float GetSummonInterval()
	{
		return summonInterval;
	}

	public int GetTombHp()
	{
		return tombHp;
	}

	public Vector2 GetTombSize()
	{
		return tombSize;
	}

	// The tomb rises at this fraction of the way from the boss to the tower.
	public float GetTombRange()
	{
		return tombRange;
	}

	public float GetTombInterval()
	{
		return tombInterval;
	}

	// Fraction of each enemy's max HP restored by Heal.
	public float GetHealAmount()
	{
		return healAmount;
	}

	public float GetSpeedUpMultiplier()
	{
		return speedUpMultiplier;
	}

	public float GetSpeedUpDuration()
	{
		return speedUpDuration;
	}

	public void IncreaseHp(int value)
	{
		if (IsDead())
		{
			return;
		}

		_hp = Mathf.Min(_hp + value, _maxHp);

		if (onHpChanged != null)
		{
			onHpChanged(_hp);
		}
	}

	public void ReduceHp(int value)
	{
		if (IsDead())
		{
			return;
		}

		_hp = Mathf.Max(_hp - value, 0);

		if (onHpChanged != null)
		{
			onHpChanged(_hp);
		}

		if (_hp == 0)
		{
			CancelInvoke();
			lwf.GotoAndPlayMovie("_root.mc", "die", false);

			if (onDead != null)
			{
				onDead(this);
			}
		}
	}

	public void Stun(float duration)
	{
		stunTime = Mathf.Max(stunTime, duration);
	}

	public void Stop(float duration)
	{
		stopTime = Mathf.Max(stopTime, duration);
	}

	public bool IsStunned()
	{
		return stunTime > 0.0f;
	}

	public bool IsStopped()
	{
		return stopTime > 0.0f;
	}

	private bool IsDead()
	{
		return _hp <= 0;
	}

	public Action action
	{
		get
		{
			return _action;
		}
		set
		{
			_action = value;
			lwf.GotoAndPlayMovie("_root.mc", value.ToString().ToLower(), false);
		}
	}

	public int maxHp
	{
		get
		{
			return _maxHp;
		}
	}

	public bool targetable
	{
		get
		{
			return !IsDead();
		}
	}
}
