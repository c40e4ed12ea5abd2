using UnityEngine;

//What every ITarget on the field shares: its hit area and hit point from its size, standing on its feet
public class Target : MonoBehaviour
{
	protected Vector2 size;

	public Rect hitArea
	{
		get
		{
			// The position is the feet: the rectangle is centred on x and rises by the height from
			// y. hitPoint is its centre.
			return new Rect(transform.position.x - size.x / 2, transform.position.y, size.x, size.y);
		}
	}

	public Vector2 hitPoint
	{
		get
		{
			return new Vector2(transform.position.x, transform.position.y + size.y / 2);
		}
	}

	public Vector2 position
	{
		get
		{
			return transform.position;
		}
	}
}
