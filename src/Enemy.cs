/*
 * Runs one enemy. Its stats come from EnemyStatus, a state machine picks the animation, timers
 * handle stun, stop and speed-up, and three kinds cast on a repeating timer. Initialize must be
 * called first. Update counts the timers down, and when a stun or stop ends it moves to whichever
 * effect still runs, stop before stun, or else to Run. Move shifts the enemy left without checking
 * its state, unlike Refugee.Move. Death from damage or Kill cancels pending casts and raises
 * onDead once.
 */
using UnityEngine;

public class Enemy : Target, ITarget
{
	public event System.Action<Enemy> onDead;
	public event System.Action<Enemy> onCast;

	public enum Id
	{
		ZombieBoy,
		ZombieGirl,
		Runner,
		Fatty,
		Flyer,
		Giant,
		Summoner,
		Adult,
		Child,
		Healer,
		MegaFlyer,
		Soldier,
		MegaGiant,
		Hacker,
		Policeman,
		GigaFlyer,
		Fireman,
		GigaGiant,
		Doctor,
		Mutant,
		Ghoul
	}

	public enum State
	{
		Idle,
		Run,
		Cast,
		Stun,
		Stop,
		Dead
	}

	private const float FirstCastDelay = 3.0f;
	private const float CastInterval = 5.0f;
	private const float CastDuration = 1.0f;

	private Id _id;
	private State _state;
	private int _hp;
	private int _maxHp;
	private float speed;
	private float speedMultiplier;
	private float speedUpTime;
	private float stunTime;
	private float stopTime;
	private LWFLoader lwf;

	public void Initialize(Id id)
	{
		_id = id;
		_maxHp = _hp = (int)EnemyStatus.GetStatusValue(id, EnemyStatus.Status.Hp);
		speed = EnemyStatus.GetStatusValue(id, EnemyStatus.Status.Speed);
		size = EnemyStatus.GetSize(id);
		speedMultiplier = 1.0f;
		lwf = transform.FindChild("LWF").GetComponent<LWFLoader>();
		lwf.Load("enemy " + (int)id);
		state = State.Run;

		if (id == Id.Summoner || id == Id.Healer || id == Id.Hacker)
		{
			// Only Summoner, Healer and Hacker cast: first after 3 seconds, then every 5. The
			// CancelInvoke in Die ends the repeat.
			InvokeRepeating("Cast", FirstCastDelay, CastInterval);
		}
	}

	private void Update()
	{
		if (_state == State.Dead)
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

		if (speedUpTime > 0.0f)
		{
			speedUpTime -= Time.deltaTime;

			if (speedUpTime <= 0.0f)
			{
				speedMultiplier = 1.0f;
			}
		}

		// Only a state whose effect has run out is replaced. For example, an enemy stunned for 2 s
		// and then stopped for 1 s switches to Stun for the remaining second when the stop ends.
		if ((_state == State.Stun && stunTime <= 0.0f) || (_state == State.Stop && stopTime <= 0.0f))
		{
			if (stopTime > 0.0f)
			{
				state = State.Stop;
			}
			else if (stunTime > 0.0f)
			{
				state = State.Stun;
			}
			else
			{
				state = State.Run;
			}
		}
	}

	private void Cast()
	{
		// While the enemy is stunned, stopped or still off screen to the right, the cast is
		// skipped rather than delayed, and the next repeat tries again.
		if ((_state == State.Idle || _state == State.Run) && targetable)
		{
			state = State.Cast;
			Invoke("CastComplete", CastDuration);
		}
	}

	private void CastComplete()
	{
		if (_state == State.Cast)
		{
			state = State.Run;

			if (onCast != null)
			{
				onCast(this);
			}
		}
	}

	public void Move()
	{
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

	public void SpeedUp(float multiplier, float duration)
	{
		speedMultiplier = multiplier;
		speedUpTime = duration;
	}

	public void IncreaseHp(int value)
	{
		if (IsDead())
		{
			return;
		}

		_hp = Mathf.Min(_hp + value, _maxHp);
	}

	public void ReduceHp(int value)
	{
		if (IsDead())
		{
			return;
		}

		_hp -= value;

		if (_hp <= 0)
		{
			_hp = 0;
			Die();
		}
	}

	public void Kill()
	{
		if (!IsDead())
		{
			_hp = 0;
			Die();
		}
	}

	private void Die()
	{
		CancelInvoke();
		state = State.Dead;

		if (onDead != null)
		{
			onDead(this);
		}
	}

	public void Stun(float duration)
	{
		if (IsDead())
		{
			return;
		}

		stunTime = Mathf.Max(stunTime, duration);

		// A stop outranks a stun, so a stun arriving during a stop only extends the timer. Update
		// shows the stun once the stop ends.
		if (_state != State.Stop)
		{
			state = State.Stun;
		}
	}

	public void Stop(float duration)
	{
		if (IsDead())
		{
			return;
		}

		stopTime = Mathf.Max(stopTime, duration);
		state = State.Stop;
	}

	public bool IsStunned()
	{
		return _state != State.Dead && stunTime > 0.0f;
	}

	public bool IsStopped()
	{
		return _state != State.Dead && stopTime > 0.0f;
	}

	public bool IsDead()
	{
		return _state == State.Dead;
	}

	public bool IsFlying()
	{
		return EnemyStatus.IsFlying(_id);
	}

	public Id id
	{
		get
		{
			return _id;
		}
	}

	public State state
	{
		get
		{
			return _state;
		}
		private set
		{
			// Setting the same state again does not restart its animation. Run plays the move
			// label, Dead plays the die label, and other states play their lowercase name.
			if (_state != value)
			{
				_state = value;
				string label;

				switch (value)
				{
				case State.Run:
					label = "move";
					break;
				case State.Dead:
					label = "die";
					break;
				default:
					label = value.ToString().ToLower();
					break;
				}

				lwf.GotoAndPlayMovie("_root.mc", label, false);
			}
		}
	}

	public int maxHp
	{
		get
		{
			return _maxHp;
		}
	}

	public int damage
	{
		get
		{
			return (int)EnemyStatus.GetStatusValue(_id, EnemyStatus.Status.Damage);
		}
	}

	public int gold
	{
		get
		{
			return (int)EnemyStatus.GetStatusValue(_id, EnemyStatus.Status.Gold);
		}
	}

	public int bloodType
	{
		get
		{
			return IsFlying() ? 2 : 1;
		}
	}

	public bool targetable
	{
		get
		{
			return !IsDead() && transform.position.x < MainCamera.GetHalfWidth();
		}
	}
}
