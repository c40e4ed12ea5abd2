/*
 * Drives one hero's shoot-and-reload cycle on top of the animation object it extends. Initialize
 * copies the hero's upgraded stats from HeroStatus into a local array, so it must run before any
 * shot or stat property is used. Each shot spends one ammo, raises onShoot, and blocks the next
 * shot for firingSpeed seconds through a delayed Invoke. When the upper animation reports
 * shootComplete with an empty magazine, a timed reload starts. It ticks every 0.1 seconds and
 * refills ammo at the end. Every state change replays the matching movie label on both the upper
 * and lower animations.
 */
using UnityEngine;
using System;

public class Hero : LWFObject
{
	
	public const int TotalHeroes = 3;
	
	/// <summary>
	/// A five-parameter delegate lets onShoot carry the hero, the target, the origin point and two
	/// floats.
	/// </summary>
	public delegate void Action<T1, T2, T3, T4, T5>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);
	
	public event Action<Hero, ITarget, Vector2, float, float> onShoot;
	public event System.Action<int> onReloadTick;
	public event System.Action<Hero> onReloadComplete;
	
	public enum Id
	{
		Gunner,
		Sniper,
		Rocketeer
	}
	
	public enum State
	{
		Idle,
		Shoot,
		Reload
	}
	
	[SerializeField]
	private Id _id;
	[SerializeField]
	private LWFObject upperLwfObject;
	[SerializeField]
	private LWFObject lowerLwfObject;
	[SerializeField]
	private LWFObject reloadLwfObject;
	[SerializeField]
	private Transform shootingSpot;
	private State _state;
	private int _ammo;
	private int _criticalChance;
	
	private float[] statusValues;
	private int reloadTickCount;
	
	private bool shootDelayed;

    private void Awake()
    {
	    //Hardcoded for Gunner Upgrade
	    if(id == Id.Gunner)
	    {
		    int level = HeroStatus.GetLevel(Id.Gunner, HeroStatus.Status.FiringSpeed);
		    int levelTier;
		    // The firing-speed level picks the weapon look: levels 0–4 give tier 1, 5–9 give tier
		    // 2, and 10 or more give tier 3. For example, level 7 loads "hero 1 upper weapon 2".
		    if(level < 5)
		    {
			    levelTier = 1;
		    }
		    else if(level < 10)
		    {
			    levelTier = 2;
		    }
		    else
		    {
			    levelTier = 3;
		    }
		    upperLwfObject.GetComponent<LWFLoader>().Load("hero 1 upper weapon " + levelTier);
	    }
    }
    
    public void Initialize()
	{
		upperLwfObject.AddEventHandler("shootComplete", OnShootComplete);
		// The array is sized by the full Status enum, so SkillChance, which HeroStatus stores
		// beside Skill, gets its own slot.
		statusValues = new float[Enum.GetValues(typeof(HeroStatus.Status)).Length];
		foreach(HeroStatus.Status status in Enum.GetValues(typeof(HeroStatus.Status)))
		{
			statusValues[(int)status] = HeroStatus.GetStatusValue(_id, status);
		}
		_criticalChance = HeroStatus.GetCriticalChance(_id);
		_ammo = ammoCapacity;
		shootDelayed = false;
		Idle();
	}
	
	public void Idle()
	{
		state = State.Idle;
	}
	
	public void Shoot(float angle)
	{
		if(_ammo > 0)
		{
			// A free aimed shot passes no target and uses the angle the caller gives.
			onShoot(this, null, shootingPoint, angle, 0.8f);
			Shoot();
		}
	}
	
	public void Shoot(System.Collections.Generic.List<ITarget> targetList)
	{
		if(_ammo > 0)
		{
			foreach(var target in targetList)
			{
				// One event is raised per target, each with a random float from 0.1 to 0.4, but
				// the whole volley spends a single ammo.
				onShoot(this, target, shootingPoint, Random.GetFloat(0.1f, 0.4f), 0.1f);
			}
			Shoot();
		}
	}
	
	private void Shoot()
	{
		shootDelayed = true;
		_ammo -= 1;
		state = State.Shoot;
		Audio.PlaySfx("sfx hero shot " + (int)id, false);
		// firingSpeed is the delay in seconds before IsShootReady can be true again, so a larger
		// value means slower fire.
		Invoke("ShootDelayComplete", firingSpeed);
	}
	
	private void ShootDelayComplete()
	{
		shootDelayed = false;
	}
	
	public void Reload()
	{
		reloadTickCount = 0;
		SetRotation(0.0f);
		state = State.Reload;
		reloadLwfObject.gameObject.SetActive(true);
		// Ticks start at once and repeat every 0.1 s until ReloadComplete cancels them after
		// reloadSpeed seconds.
		InvokeRepeating("ReloadTick", 0.0f, 0.1f);
		Invoke("ReloadComplete", reloadSpeed);
		Audio.PlaySfx("sfx hero reload " + (int)id, false);
	}
	
	private void ReloadTick()
	{
		reloadTickCount += 1;
		float tickTime = reloadTickCount * 0.1f;
		// Maps elapsed reload time onto movie frames starting at 1. With reloadSpeed 2, tick 10
		// gives 1.0/2*11+1 = 6.5, which becomes frame 6. The event value on the next step uses a
		// 0–7 scale, so the same tick gives 3.
		int frame = (int)( (tickTime / reloadSpeed * 11) + 1);
		reloadLwfObject.GotoAndStopMovie("mc", frame, false);
		if(onReloadTick != null)
		{
			onReloadTick((int)(tickTime / reloadSpeed * 7));			
		}
	}
	
	private void ReloadComplete()
	{
		// Stops the repeating tick before the indicator is hidden, so no further frame updates
		// arrive.
		CancelInvoke("ReloadTick");
		_ammo = ammoCapacity;
		reloadLwfObject.gameObject.SetActive(false);
		Idle();
		if(onReloadComplete != null)
		{
			onReloadComplete(this);
		}
	}
	
	public void SetRotation(float degree)
	{
		upperLwfObject.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, degree));
	}
	
	public bool IsEmptyAmmo()
	{
		return _ammo <= 0;
	}
	
	public bool IsShootReady()
	{
		return (!shootDelayed && !IsEmptyAmmo());
	}
	
	private void OnShootComplete(LWF.Movie movie, LWF.Button button)
	{
		// After the shot animation ends, an empty magazine triggers a reload automatically.
		if(_ammo > 0)
		{
			Idle();	
		}
		else
		{
			Reload();
		}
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
		set
		{
			// Only a real change restarts the animations, so setting the same state again does not
			// restart the clip. The label is the lowercased enum name, for example "reload".
			if(_state != value)
			{
				_state = value;
				upperLwfObject.GotoAndPlayMovie("mc", value.ToString().ToLower(), false);
				lowerLwfObject.GotoAndPlayMovie("mc", value.ToString().ToLower(), false);
			}
		}
	}
	
	public int damage
	{
		get
		{
			// Damage is rolled again on every read, between 80% and 120% of the base. A base of 50
			// gives 40 to 60, truncated to an int.
			return (int)(statusValues[(int)HeroStatus.Status.Damage] * Random.GetFloat(0.8f, 1.2f));	
		}
	}
	
	public float firingSpeed
	{
		get
		{
			return statusValues[(int)HeroStatus.Status.FiringSpeed];
		}
	}
	
	public float reloadSpeed
	{
		get
		{
			return statusValues[(int)HeroStatus.Status.ReloadSpeed];
		}
	}
	
	public int ammoCapacity
	{
		get
		{
			return (int)statusValues[(int)HeroStatus.Status.AmmoCapacity];	
		}
	}
	
	public float skillValue
	{
		get
		{
			return statusValues[(int)HeroStatus.Status.Skill];	
		}
	}
	
	public int skillChance
	{
		get
		{
			return (int)statusValues[(int)HeroStatus.Status.SkillChance];	
		}
	}
	
	public int ammo
	{
		get
		{
			return _ammo;
		}
	}
	
	public Vector2 shootingPoint
	{
		get
		{
			return shootingSpot.position;	
		}
	}
	
	public int criticalChance
	{
		get
		{
			return _criticalChance;	
		}
		set
		{
			_criticalChance = value;	
		}
	}
}
