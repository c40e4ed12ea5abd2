/*
 * Wraps one AudioSource for background music. Play and Stop set the clip or halt it, reset the
 * volume to full and cancel any running fade, while Fade ramps the volume linearly from Update.
 */
using UnityEngine;

public class Bgm : MonoBehaviour
{
	
	public enum FadeType
	{
		In,
		Out
	}
	
	private AudioSource source;
	private bool fading;
	private FadeType fadeType;
	private float fadeDuration;
	private float fadeTime;
	private float fadeStartVolume;
	
	private void Awake()
	{
		source = GetComponent<AudioSource>();
		if(source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
	}
	
	public void Play(AudioClip clip, bool loop)
	{
		fading = false;
		source.volume = 1.0f;
		source.clip = clip;
		source.loop = loop;
		source.Play();
	}
	
	public void Stop()
	{
		fading = false;
		source.Stop();
		source.volume = 1.0f;
	}
	
	public void Fade(FadeType type, float duration)
	{
		fadeType = type;
		fadeDuration = duration;
		fadeTime = 0.0f;
		// A fade in always starts from silence; a fade out starts from the current volume.
		if(type == FadeType.In)
		{
			source.volume = 0.0f;
		}
		fadeStartVolume = source.volume;
		fading = true;
		// Applying a zero step right away finishes a fade of zero or negative duration at once.
		UpdateFade(0.0f);
	}
	
	public void Pause()
	{
		source.Pause();
	}
	
	public void Resume()
	{
		source.UnPause();
	}
	
	//Fades run on unscaled time: the music still fades while the game is paused
	private void Update()
	{
		if(fading)
		{
			UpdateFade(Time.unscaledDeltaTime);
		}
	}
	
	private void UpdateFade(float deltaTime)
	{
		fadeTime += deltaTime;
		var progress = fadeDuration > 0.0f ? System.Math.Min(fadeTime / fadeDuration, 1.0f) : 1.0f;
		var targetVolume = fadeType == FadeType.In ? 1.0f : 0.0f;
		// The ramp is linear: fading out from 0.8 over 2 s gives 0.6 after 0.5 s.
		source.volume = fadeStartVolume + (targetVolume - fadeStartVolume) * progress;
		if(progress >= 1.0f)
		{
			fading = false;
			if(fadeType == FadeType.Out)
			{
				// A finished fade out leaves the source stopped at volume 0 until the next Play
				// sets it back to 1.
				source.Stop();
			}
		}
	}
}
