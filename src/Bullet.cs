/*
 * Moves a straight bullet a fixed distance per Move call and tests it against ITarget hit areas
 * along the whole segment just travelled. It also records the targets a piercing bullet has passed
 * through, so a caller can skip them; the caller drives Move, Hit and IsOut.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
	/// <summary>
	/// The largest gap between the points sampled along one move in Hit.
	/// </summary>
	private const float HitStep = 0.1f;

	private Hero _source;
	private Vector2 direction;
	private float speed;
	private Vector2 previousPosition;
	private bool _piercing;
	private List<ITarget> piercedList = new List<ITarget>();

	public void Initialize(Hero source, float angle, float speed)
	{
		_source = source;
		this.speed = speed;
		// The angle is in radians; the rotation converts it to degrees about z.
		direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		previousPosition = transform.position;
		transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, angle * 180 / Mathf.PI));
	}

	public void Move()
	{
		previousPosition = transform.position;
		// speed is a distance per call, not per second.
		transform.position += (Vector3)(direction * speed);
	}

	public bool IsOut()
	{
		Vector3 position = transform.position;
		return Mathf.Abs(position.x) > MainCamera.GetHalfWidth() + 1.0f || Mathf.Abs(position.y) > MainCamera.GetHalfHeight() + 1.0f;
	}

	// Checks the whole path of the last move so a fast bullet does not skip a thin target.
	public bool Hit(ITarget target)
	{
		if (!target.targetable)
		{
			return false;
		}

		Rect area = target.hitArea;
		Vector2 position = transform.position;
		float distance = (position - previousPosition).magnitude;
		// A move of 0.35 gives 4 steps and 5 samples 0.0875 apart; a zero move still checks the
		// current point.
		int steps = Mathf.Max(1, Mathf.CeilToInt(distance / HitStep));

		for (int i = 0; i <= steps; i++)
		{
			if (area.Contains(previousPosition + (position - previousPosition) * ((float)i / steps)))
			{
				return true;
			}
		}

		return false;
	}

	public void ActivatePiercing()
	{
		_piercing = true;
	}

	public void Pierce(ITarget target)
	{
		piercedList.Add(target);
	}

	public bool IsPierced(ITarget target)
	{
		return piercedList.Contains(target);
	}

	public Hero source
	{
		get
		{
			return _source;
		}
	}

	public bool piercing
	{
		get
		{
			return _piercing;
		}
	}

	public int pierceCount
	{
		get
		{
			return piercedList.Count;
		}
	}
}
