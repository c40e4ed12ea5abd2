/*
 * Contract for any object that can be healed, damaged, stunned or stopped, and located for hit
 * checks.
 */
using UnityEngine;

public interface ITarget {
	void IncreaseHp(int value);
	void ReduceHp(int value);
	void Stun(float duration);
	void Stop(float duration);

	bool IsStunned();
	bool IsStopped();

	bool targetable { get; }
	Rect hitArea { get; }
	Vector2 hitPoint { get; }
	Vector2 position { get; }
}
