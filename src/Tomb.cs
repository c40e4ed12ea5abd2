using UnityEngine;

public class Tomb : Target, ITarget
{
	public event System.Action<Tomb> onDestroy;

	private int hp;
	private int maxHp;
	private float stunTime;
	private float stopTime;

	public void Initialize(int hp, Vector2 size)
	{
		this.hp = maxHp = hp;
		this.size = size;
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

	public void SetDepth(float y)
	{
		transform.FindChild("LWF").GetComponent<LWFObject>().sortingOrder = (int)(y * -100);
	}

	public void IncreaseHp(int value)
	{
		if (hp > 0)
		{
			hp = Mathf.Min(hp + value, maxHp);
		}
	}

	// At no HP the tomb crumbles: it is removed, so the next Call Tomb raises a new one.
	public void ReduceHp(int value)
	{
		if (hp <= 0)
		{
			return;
		}

		hp = Mathf.Max(hp - value, 0);

		if (hp == 0)
		{
			if (onDestroy != null)
			{
				onDestroy(this);
			}

			Destroy(gameObject);
		}
	}

	// A tomb does not move: stun and stop only mark it so they are not applied again and again.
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

	public bool targetable
	{
		get
		{
			return hp > 0;
		}
	}
}
