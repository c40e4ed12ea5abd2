/*
 * Flies a projectile along a quadratic Bezier curve from its spawn point to an end point,
 * advancing the curve parameter by a fixed step per Move. HitTarget reports arrival, and when a
 * target is given, the end point follows it.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
	private ITarget target;
	private Vector2 start;
	private Vector2 control;
	private Vector2 end;
	private float progress;
	private float step;

	static public Vector2 GetRadius()
	{
		return new Vector2(1.2f, 0.8f);
	}

	public void Initialize(Hero source, ITarget target, float angle, float speed)
	{
		this.target = target;
		Initialize(target.hitPoint, angle, speed);
	}

	// Flies on an arc leaving at `angle` (radians, upward) toward the end point, `speed` world units per move.
	public void Initialize(Vector2 targetPosition, float angle, float speed)
	{
		start = transform.position;
		end = targetPosition;
		Vector2 difference = end - start;
		Vector2 normal = new Vector2(-difference.y, difference.x);
		// normal is the chord turned 90° to the left at the same length, so the rocket leaves at
		// angle from the chord, on its left; 45° puts the control point half a chord from the
		// midpoint.
		control = (start + end) / 2 + normal * (0.5f * Mathf.Tan(angle));
		// step is the fraction of the curve covered per move: a 10-unit chord at speed 0.5 takes
		// 20 moves, and a chord shorter than speed is covered in one.
		step = speed / Mathf.Max(difference.magnitude, speed);
		progress = 0.0f;
	}

	public void Move()
	{
		// The cast lets Unity's null check skip a destroyed target, in which case the end stays
		// where it last was.
		if (target != null && (target as MonoBehaviour) != null)
		{
			end = target.hitPoint;
		}

		progress = Mathf.Min(progress + step, 1.0f);
		float t = progress;
		Vector2 position = (1 - t) * (1 - t) * start + 2 * (1 - t) * t * control + t * t * end;
		// The tangent is the curve's derivative, so the rocket faces its direction of travel.
		Vector2 tangent = 2 * (1 - t) * (control - start) + 2 * t * (end - control);
		transform.position = position;
		transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Mathf.Atan2(tangent.y, tangent.x) * 180 / Mathf.PI));
	}

	public bool IsOut()
	{
		Vector3 position = transform.position;
		return Mathf.Abs(position.x) > MainCamera.GetHalfWidth() + 1.0f || Mathf.Abs(position.y) > MainCamera.GetHalfHeight() + 1.0f;
	}

	public bool HitTarget()
	{
		return progress >= 1.0f;
	}
}
