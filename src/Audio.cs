/*
 * Plays music and sound effects for the whole game through one persistent object that is reached
 * by static calls. Awake stores the instance, keeps it across scene loads, and builds a child Bgm
 * component, a ring of eight effect sources and one separate persistent source. Until Awake has
 * run, every static call except CacheSfx does nothing. Effect clips are loaded from Resources on
 * first use and kept in a static cache, while PlayBgm loads its clip again on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Audio : MonoBehaviour
{
	
	private const int TotalSfxSources = 8;
	private const string Folder = "Audio/";
	
	static private Audio instance;
	/// <summary>
	/// This is static, so cached clips outlive any one Audio instance. A name that fails to load is
	/// still stored, as null.
	/// </summary>
	static private Dictionary<string, AudioClip> sfxCache = new Dictionary<string, AudioClip>();
	
	private Bgm bgm;
	private AudioSource[] sfxSourceList;
	private AudioSource persistentSfxSource;
	/// <summary>
	/// Index of the ring source that the next non-persistent effect uses. It wraps around, so with
	/// eight sources the ninth effect in quick succession cuts off the first.
	/// </summary>
	private int nextSfxSource;
	
	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		var bgmObject = new GameObject("Bgm");
		bgmObject.transform.SetParent(transform, false);
		bgm = bgmObject.AddComponent<Bgm>();
		sfxSourceList = new AudioSource[TotalSfxSources];
		for(var index=0;index<TotalSfxSources;index++)
		{
			sfxSourceList[index] = gameObject.AddComponent<AudioSource>();
		}
		persistentSfxSource = gameObject.AddComponent<AudioSource>();
		nextSfxSource = 0;
	}
	
	static public void PlayBgm(string name, bool loop = false)
	{
		if(instance == null)
		{
			return;
		}
		instance.bgm.Play(Resources.Load<AudioClip>(Folder + name), loop);
	}
	
	static public void StopBgm()
	{
		if(instance == null)
		{
			return;
		}
		instance.bgm.Stop();
	}
	
	static public void FadeBgm(Bgm.FadeType type, float duration = 1.0f)
	{
		if(instance == null)
		{
			return;
		}
		instance.bgm.Fade(type, duration);
	}
	
	static public void CacheSfx(string name)
	{
		if(!sfxCache.ContainsKey(name))
		{
			sfxCache[name] = Resources.Load<AudioClip>(Folder + name);
		}
	}
	
	//A persistent sfx gets a source of its own, so the sounds that follow do not cut it (e.g. the transition across a scene load)
	static public void PlaySfx(string name, bool persistent = false)
	{
		if(instance == null)
		{
			return;
		}
		CacheSfx(name);
		AudioSource source;
		if(persistent)
		{
			source = instance.persistentSfxSource;
		}
		else
		{
			source = instance.sfxSourceList[instance.nextSfxSource];
			instance.nextSfxSource = (instance.nextSfxSource + 1) % TotalSfxSources;
		}
		source.clip = sfxCache[name];
		source.loop = false;
		source.Play();
	}
	
	static public void Pause()
	{
		if(instance == null)
		{
			return;
		}
		instance.bgm.Pause();
		foreach(var source in instance.sfxSourceList)
		{
			source.Pause();
		}
		instance.persistentSfxSource.Pause();
	}
	
	static public void Unpause()
	{
		if(instance == null)
		{
			return;
		}
		instance.bgm.Resume();
		foreach(var source in instance.sfxSourceList)
		{
			source.UnPause();
		}
		instance.persistentSfxSource.UnPause();
	}
}
