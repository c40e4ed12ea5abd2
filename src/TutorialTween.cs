/*
 * Bounces a tutorial pointer back and forth from its resting spot while shown. It uses unscaled
 * time, so it keeps moving when timeScale is 0. Show and Hide first restore the origin, so
 * repeated calls do not drift.
 */
using UnityEngine;

public class TutorialTween : MonoBehaviour
{
	
	private const float distance = 0.2f;
	private const float period = 0.8f;
	
	private Vector3 origin;
	private Vector3 offset;
	private float elapsedTime;
	private bool playing;
	
	//Bounces the pointer along an axis (0 = vertical, 1 = horizontal) toward a direction (-1 or 1)
	public void Show(int axis = 0, int direction = -1)
	{
		if(playing)
		{
			transform.localPosition = origin;
		}
		gameObject.SetActive(true);
		origin = transform.localPosition;
		offset = (axis == 0 ? new Vector3(0.0f, distance, 0.0f) : new Vector3(distance, 0.0f, 0.0f)) * direction;
		elapsedTime = 0.0f;
		playing = true;
	}
	
	public void Hide()
	{
		if(playing)
		{
			transform.localPosition = origin;
			playing = false;
		}
		gameObject.SetActive(false);
	}
	
	private void Update()
	{
		if(playing)
		{
			elapsedTime += Time.unscaledDeltaTime;
			// A cosine ease: the offset is 0 at the start, reaches the full 0.2 at 0.4 s, and is
			// back at the origin at 0.8 s.
			transform.localPosition = origin + offset * (float)((1.0 - System.Math.Cos(elapsedTime * 2.0 * System.Math.PI / period)) / 2.0);
		}
	}
}
