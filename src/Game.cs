/*
 * Runs one battle scene of a tower-defence shooter. Start builds the heroes, HUD bindings and
 * upgrade-adjusted stats, then does one of three things: starts spawning at once for survival,
 * plays an opening dialog, or plays the final-stage cinematic before StartBattle. FixedUpdate is
 * the game loop: it fires the automatic heroes, walks units toward the tower, and moves bullets
 * and rockets, resolving their hits against the shared targetList. Every spawn, death, ability and
 * boss handler adds to or removes from that same list. Timed steps are chained with Invoke and
 * InvokeRepeating by method name, so renaming those methods silently breaks the strings. A stage
 * ends through CheckCompletion and Win, or through ReduceLife and Lose, and both paths reach the
 * summary window, which pays gold and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Heyzap;
using OmniataSDK;

/// <summary>
/// Holds all per-battle state in instance fields that Start resets; only the ad flags and ad times
/// are static, so they outlive a reload of this scene.
/// </summary>
public class Game : MonoBehaviour
{
	/// <summary>
	/// Scene-assigned prefab references, used by every Instantiate call that does not load its
	/// prefab from Resources by path.
	/// </summary>
	[SerializeField]
	private Prefabs prefabs;
	[SerializeField]
	private Transform canvas;
	/// <summary>
	/// Input surface for aiming. Enabling and disabling it is also how cinematics and StartBattle
	/// gate all hero fire in FixedUpdate.
	/// </summary>
	[SerializeField]
	private PointerEvent shootingArea;
	[SerializeField]
	private Transform crosshair;
	/// <summary>
	/// Reload meter driven frame by frame by the gunner's reload ticks. Its parent object is shown
	/// on the first tick and hidden again when the animation's complete event fires.
	/// </summary>
	[SerializeField]
	private LWFObject lwfReload;

	private HUD hud;
	private Hero[] heroList;
	private Hero gunner;
	private Hero sniper;
	private Hero rocketeer;
	private GameObject miniboss;
	private LWFObject lwfMiniboss;
	private Boss boss;
	private Tomb tomb;
	private GameObject squad1;
	private GameObject squad2;
	private GameObject squad3;
	/// <summary>
	/// Every live thing that can be hit: enemies, refugees, the boss and the tomb. Loops over it
	/// iterate a ToArray copy, because hit, death and cast handlers add to or remove from the list
	/// while the loop runs.
	/// </summary>
	private List<ITarget> targetList;
	private List<Bullet> bulletList;
	private List<Rocket> rocketList;
	private List<Ability> abilityList;
	/// <summary>
	/// Exists only between the press that starts bomb placement and the release that calls
	/// PlaceBomb.
	/// </summary>
	private Transform bombCursor;
	private Transform bomb;
	private GameObject robot;
	private GameObject windowIntro;
	private GameObject windowPause;
	private GameObject windowSummary;
	private GameObject windowSecondChance;
	private GameObject windowAchievementUnlock;
	private GameObject victory;
	private GameObject messageBox;
	private GameObject dialogBox;
	private GameObject dialogOverlay;
	private GameObject cinematicOverlay;
	private GameObject overlay;
	private GameObject tutorialAbility;
	private GameObject tutorialShoot;
	private GameObject iconFinger;
	/// <summary>
	/// Target chosen by the last press in OnPointerDown. Whenever it is removed, it is replaced by
	/// the leftmost targetable enemy, or by null.
	/// </summary>
	private ITarget lockedTarget;
	/// <summary>
	/// Set at once by BeginPause and cleared by Resume. It halts FixedUpdate and refugee spawning
	/// before the time scale actually reaches zero.
	/// </summary>
	private bool paused;
	/// <summary>
	/// Chance passed to Random.IsSuccess on each enemy death. It starts at 10 and is scaled by gold
	/// upgrades in Start.
	/// </summary>
	private int goldDropChance;
	private float goldDropMultiplier;
	private int refugeeChance;
	private int superRefugeeChance;
	private int totalGold;
	/// <summary>
	/// Gold earned during the battle from drops and from refugees saved at full life. The summary
	/// adds it to the stage reward.
	/// </summary>
	private int droppedGold;
	private int gemAcquired;
	/// <summary>
	/// Kept within 0..totalLife by ReduceLife and IncreaseLife. The value left at Win decides how
	/// many gems are awarded.
	/// </summary>
	private int life;
	private int totalLife;
	private float criticalMultiplier;
	private int refugeeSavedCount;
	/// <summary>
	/// Means the bomb ability is armed and waiting for a press. placingBomb means a cursor is being
	/// dragged. PlaceBomb clears both together.
	/// </summary>
	private bool bombActivated;
	private bool placingBomb;
	/// <summary>
	/// x position of the Stop ability's sweep. It starts two units right of the left edge and moves
	/// one unit right on each 0.1 s tick until it passes spawnPoint.
	/// </summary>
	private float stopLine;
	/// <summary>
	/// Number of missiles already dropped in the current volley. It also indexes the spread table
	/// in AddMissile.
	/// </summary>
	private int missileCount;
	private int totalMissile;
	/// <summary>
	/// x where enemies, refugees, the miniboss and the squads enter, half a unit past the right
	/// screen edge. It is also where the Stop sweep ends.
	/// </summary>
	private float spawnPoint;
	/// <summary>
	/// x two units right of the left edge. The tomb is placed a fraction of the way from the boss
	/// toward it.
	/// </summary>
	private float towerPoint;
	/// <summary>
	/// Allows one revive per battle. Using it, declining it or quitting clears it, so a later Lose
	/// goes straight to the summary.
	/// </summary>
	private bool secondChanceAvailable;
	private bool itemsOpened;
	/// <summary>
	/// Current step of whichever final-stage cinematic is running. The Proceed methods advance it
	/// by one.
	/// </summary>
	private int cinematicScene;
	/// <summary>
	/// Enemies still to come in the current boss summon burst.
	/// </summary>
	private int bossSummonCount;
	private int killCount;
	/// <summary>
	/// Ability whose intro window CheckIntroduction showed. CheckTutorialAbility and
	/// HideTutorialAbility read it later in the battle.
	/// </summary>
	private Ability.Id introducedAbility;
	/// <summary>
	/// Pointer position in world space, refreshed on each unpaused FixedUpdate. OnPointerDown and
	/// the bomb cursor use the last stored value.
	/// </summary>
	private Vector2 mousePosition;

	[System.Serializable]
	private class Prefabs
	{
		[SerializeField] public GameObject gunner;
		[SerializeField] public GameObject sniper;
		[SerializeField] public GameObject rocketeer;
		[SerializeField] public GameObject enemy;
		[SerializeField] public GameObject refugee;
		[SerializeField] public GameObject bullet;
		[SerializeField] public GameObject rocket;
		[SerializeField] public GameObject rocketExplosion;
		[SerializeField] public GameObject bombCursor;
		[SerializeField] public GameObject bomb;
		[SerializeField] public GameObject bombExplosion;
		[SerializeField] public GameObject missile;
		[SerializeField] public GameObject blood;
		[SerializeField] public GameObject label;
		[SerializeField] public GameObject effectHit;
		[SerializeField] public GameObject effectGoldDrop;
		[SerializeField] public GameObject effectGoldReward;
		[SerializeField] public GameObject dialogBox;
		[SerializeField] public GameObject overlay;
		[SerializeField] public GameObject iconFinger;
	}

	/// <summary>
	/// Kinds of floating text. AddLabel maps each one to an animation file name.
	/// </summary>
	private enum LabelType
	{
		Hit,
		Critical,
		Stun,
		Pierce,
		Death,
		Heal,
		SpeedUp,
		IncreaseLife1,
		IncreaseLife2,
		IncreaseLife5,
		DecreaseLife1,
		DecreaseLife2,
		DecreaseLife3,
		RefreshCooldown,
	}

	/// <summary>
	/// Static, so an ad cooldown survives reloading this scene for a retry or a new stage.
	/// </summary>
	private static bool videoAdsEnabled = true;
	private static bool interstitialAdsEnabled = true;
	//When the ads come back (scaled time): their timers go with the scene and are set again at the next Start
	private static float videoAdsTime;
	private static float interstitialAdsTime;

	private void Start ()
	{
		// Called first, ahead of the IsFinal, IsSurvival, interval and reward queries further
		// down.
		Stage.Start();

		hud = canvas.FindChild("HUD").GetComponent<HUD>();
		GameObject background = GameObject.Find("Background");
		GameObject tower = GameObject.Find("Tower");
		tutorialAbility = canvas.FindChild("Tutorial Ability").gameObject;
		tutorialAbility.SetActive(false);
		tutorialShoot = canvas.FindChild("Tutorial Shoot").gameObject;
		tutorialShoot.SetActive(false);
		// Indexed by Hero.Id. The gunner is always created; the sniper and rocketeer slots stay
		// null unless assigned, so loops over heroList check HeroStatus.IsAssigned before touching
		// an entry.
		heroList = new Hero[Hero.TotalHeroes];
		gunner = Object.Instantiate(prefabs.gunner).GetComponent<Hero>();
		gunner.Initialize();
		heroList[(int)Hero.Id.Gunner] = gunner;

		if (HeroStatus.IsAssigned(Hero.Id.Sniper))
		{
			sniper = Object.Instantiate(prefabs.sniper).GetComponent<Hero>();
			sniper.Initialize();
			heroList[(int)Hero.Id.Sniper] = sniper;
		}

		if (HeroStatus.IsAssigned(Hero.Id.Rocketeer))
		{
			rocketeer = Object.Instantiate(prefabs.rocketeer).GetComponent<Hero>();
			rocketeer.Initialize();
			heroList[(int)Hero.Id.Rocketeer] = rocketeer;
		}

		// One Ability component per HUD ability button, in Ability.Id order. Later code indexes
		// abilityList by casting an Ability.Id, so this order must match.
		abilityList = new List<Ability>(Ability.TotalAbilities);
		
		for (int i = 0; i < Ability.TotalAbilities; i++)
		{
			Ability ability = hud.buttonAbilityList[i].GetComponent<Ability>();
			ability.onActivate += OnActivateAbility;
			abilityList.Add(ability);
		}

		// Scenery and heroes are placed relative to the camera's half width, so the tower stays on
		// the left edge for any screen aspect.
		background.transform.position = new Vector2(-MainCamera.GetHalfWidth(), 0);
		tower.transform.position = new Vector2(-MainCamera.GetHalfWidth(), -1.545f);
		gunner.transform.position = new Vector2(-MainCamera.GetHalfWidth() + 2.25f, 1.1f);

		if (sniper != null)
		{
			sniper.transform.position = new Vector2(-MainCamera.GetHalfWidth() + 1.5f, 1.75f);
		}

		if (rocketeer != null)
		{
			rocketeer.transform.position = new Vector2(-MainCamera.GetHalfWidth() + 1.3f, 0.5f);
		}

		paused = false;
		// Life starts full at 20. Win grades the remaining life against this scale.
		totalLife = life = 20;
		droppedGold = 0;
		criticalMultiplier = 2f;
		goldDropChance = 10;
		goldDropMultiplier = 1f;
		refugeeChance = 10;
		superRefugeeChance = 0;
		refugeeSavedCount = 0;
		killCount = 0;
		placingBomb = false;
		// Half a unit past the right edge, so new units appear off screen and walk in.
		spawnPoint = MainCamera.GetHalfWidth() + 0.5f;
		towerPoint = -MainCamera.GetHalfWidth() + 2f;
		secondChanceAvailable = true;
		itemsOpened = false;
		targetList = new List<ITarget>();
		bulletList = new List<Bullet>();
		rocketList = new List<Rocket>();

		// Gold upgrade level 3 replaces level 1 rather than stacking, so only the higher owned
		// level scales the base chance of 10. For example, a value of 1.5 gives (int)(10 × 1.5) =
		// 15.
		if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Gold, 3))
		{
			goldDropChance = (int)(goldDropChance * UpgradeTree.GetValue(UpgradeTree.Branch.Gold, 3));
		}
		else if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Gold, 1))
		{
			goldDropChance = (int)(goldDropChance * UpgradeTree.GetValue(UpgradeTree.Branch.Gold, 1));
		}

		// Level 4 likewise replaces level 2. Its stored value is divided by 100 and added to the
		// base multiplier of 1.
		if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Gold, 4))
		{
			goldDropMultiplier += UpgradeTree.GetValue(UpgradeTree.Branch.Gold, 4) / 100;
		}
		else if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Gold, 2))
		{
			goldDropMultiplier += UpgradeTree.GetValue(UpgradeTree.Branch.Gold, 2) / 100;
		}

		// Critical upgrades follow the same replace-not-stack pattern, scaling each created hero's
		// own criticalChance and truncating to int. Only ids that HeroStatus reports as assigned
		// are touched, which matches the null slots in heroList.
		if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Critical, 3))
		{
			for (int i = 0; i < Hero.TotalHeroes; i++)
			{
				if (HeroStatus.IsAssigned((Hero.Id)i))
				{
					heroList[i].criticalChance = (int)(heroList[i].criticalChance * UpgradeTree.GetValue(UpgradeTree.Branch.Critical, 3));
				}
			}
		}
		else if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Critical, 1))
		{
			for (int i = 0; i < Hero.TotalHeroes; i++)
			{
				if (HeroStatus.IsAssigned((Hero.Id)i))
				{
					heroList[i].criticalChance = (int)(heroList[i].criticalChance * UpgradeTree.GetValue(UpgradeTree.Branch.Critical, 1));
				}
			}
		}

		// Added to the base 2× critical multiplier, which is used by both bullets and rocket
		// explosions.
		if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Critical, 4))
		{
			criticalMultiplier += UpgradeTree.GetValue(UpgradeTree.Branch.Critical, 4) / 100;
		}
		else if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Critical, 2))
		{
			criticalMultiplier += UpgradeTree.GetValue(UpgradeTree.Branch.Critical, 2) / 100;
		}

		// Refugee upgrades add straight onto the base chances of 0 for super refugees and 10 for
		// any refugee.
		if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Refugee, 3))
		{
			superRefugeeChance += (int)UpgradeTree.GetValue(UpgradeTree.Branch.Refugee, 3);
		}

		if (UpgradeTree.IsUpgraded(UpgradeTree.Branch.Refugee, 4))
		{
			refugeeChance += (int)UpgradeTree.GetValue(UpgradeTree.Branch.Refugee, 4);
		}

		// Heroes only announce shots; AddBullet and AddRocket create and track the projectiles.
		// Every hero hooked here is unhooked again in OnDestroy.
		gunner.onShoot += AddBullet;
		gunner.onReloadTick += OnGunnerReloadTick;
		gunner.onReloadComplete += OnGunnerReloadComplete;

		if (sniper != null)
		{
			sniper.onShoot += AddBullet;
		}

		if (rocketeer != null)
		{
			rocketeer.onShoot += AddRocket;
		}

		shootingArea.OnLeftDown += OnPointerDown;
		shootingArea.OnLeftUp += OnPointerUp;
		// The reload meter hides itself when its complete segment finishes playing.
		lwfReload.AddEventHandler("complete", OnLWFReloadComplete);
		// Runs after one second and may pause the game for an intro window while the opening
		// dialog or cinematic is starting.
		Invoke("CheckIntroduction", 1.0f);

		// The final stage opens with the miniboss cinematic and survival skips dialog. Other
		// stages start a dialog 1.5 s in, and finishing that dialog calls StartBattle.
		if (Stage.IsFinal())
		{
			ShowFinalStageOpening(0);
		}
		else if (Stage.IsSurvival())
		{
			StartBattle();
		}
		else
		{
			Invoke("InitializeOpeningDialog", 1.5f);
		}

		// Outside survival the player cannot shoot during the opening. StartBattle re-enables the
		// area one second after the battle begins.
		if (!Stage.IsSurvival())
		{
			shootingArea.enabled = false;
			AddCinematicOverlay();
		}

		hud.buttonPause.onClick.AddListener(OnClickPause);
		// The pause button is offered only once stage 1 has been cleared.
		hud.buttonPause.gameObject.SetActive(Stage.IsCleared(1));
		hud.buttonItems.onClick.AddListener(OnClickItems);

		// Starts at 1: item slot 0 is skipped here, in DisplayItems and in OnClickItems.
		for (int i = 1; i < Item.TotalItems; i++)
		{
			hud.buttonItemList[i].onClick.AddListener(OnClickItem);
		}

		DisplayLife();
		DisplayAmmo();
		DisplayStage();
		DisplayProgress();
		DisplayItems();
		Achievement.onUnlock += OnUnlockAchievement;

		// The first matching branch picks the track, and the stage-number tests come before the
		// final and survival checks.
		if (Stage.GetSelectedStage() < 15)
		{
			Audio.PlayBgm("bgm gameplay 1", true);
		}
		else if (Stage.GetSelectedStage() < Stage.FinalStage)
		{
			Audio.PlayBgm("bgm gameplay 2", true);
		}
		else if (Stage.IsFinal())
		{
			Audio.PlayBgm("bgm pre boss 1", true);
		}
		else if (Stage.IsSurvival())
		{
			Audio.PlayBgm("bgm survival", true);
		}

		Audio.FadeBgm(Bgm.FadeType.In);
		// Fetched early so an incentivized ad may be ready by the time Lose or the summary asks
		// for one.
		HZIncentivizedAd.Fetch();

		// A static flag that is still false means a cooldown from an earlier scene is running. The
		// remaining delay is recomputed from the stored absolute time and scheduled again.
		if (!videoAdsEnabled)
		{
			Invoke("EnableVideoAds", videoAdsTime - Time.time);
		}

		if (!interstitialAdsEnabled)
		{
			Invoke("EnableInterstitialAds", interstitialAdsTime - Time.time);
		}
	}

	private void OnDestroy ()
	{
		// Unhooks everything subscribed in Start. Achievement.onUnlock is a static event, so
		// leaving it hooked would keep calling into this destroyed instance after the scene
		// reloads.
		for (int i = 0; i < Ability.TotalAbilities; i++)
		{
			abilityList[i].onActivate -= OnActivateAbility;
		}

		gunner.onShoot -= AddBullet;
		gunner.onReloadTick -= OnGunnerReloadTick;
		gunner.onReloadComplete -= OnGunnerReloadComplete;
		shootingArea.OnLeftDown -= OnPointerDown;
		shootingArea.OnLeftUp -= OnPointerUp;

		if (sniper != null)
		{
			sniper.onShoot -= AddBullet;
		}

		if (rocketeer != null)
		{
			rocketeer.onShoot -= AddRocket;
		}

		// Repeating timers are cancelled by method name as well.
		CancelInvoke("SpawnEnemy");
		CancelInvoke("SpawnRefugee");
		CancelInvoke("StopEnemies");
		CancelInvoke("AddMissile");
		Achievement.onUnlock -= OnUnlockAchievement;
	}

	private void StartBattle ()
	{
		if (!Stage.IsFinal())
		{
			// Normal and survival battles spawn enemies at the stage interval starting after 2 s,
			// and roll for a refugee every 5 s. The final stage instead lets the already-created
			// boss begin casting.
			InvokeRepeating("SpawnEnemy", 2f, Stage.GetCurrentInterval());
			InvokeRepeating("SpawnRefugee", 5f, 5f);
			Invoke("PlayAmbience", 5.0f);
		}
		else
		{
			boss.Cast();
		}

		Object.Instantiate(Resources.Load("Prefabs/Stage Start") as GameObject);
		Audio.PlaySfx("sfx stage start");
		RemoveCinematicOverlay();
		// Two seconds gives the stage-start banner room before any ability tutorial pointer
		// appears.
		Invoke("CheckTutorialAbility", 2.0f);
		
		// Survival never disabled shooting, so there is nothing to re-enable.
		if (!Stage.IsSurvival())
		{
			Invoke("EnableShooting", 1.0f);
		}
	}

	private void EnableShooting ()
	{
		shootingArea.enabled = true;
	}

	private void Restart ()
	{
		AddTransition(LoadGame);
	}

	private void Quit ()
	{
		AddTransition(LoadMenu);
	}

	private void OnPointerDown (GameObject sender)
	{
		// An armed bomb turns this press into placement. AddBombCursor sets placingBomb, so the
		// target pick below is skipped and the release places the bomb.
		if (bombActivated)
		{
			AddBombCursor();
		}

		if (!placingBomb)
		{
			ITarget target = null;
			
			// Picks the non-refugee under the pointer with the lowest y, which is the one drawn
			// nearest the front. On equal y, the first one found is kept.
			foreach (ITarget t in targetList.ToArray())
			{
				if (!(t is Refugee) && t.hitArea.Contains(mousePosition))
				{
					if (target != null && t.position.y >= target.position.y)
					{
						continue;
					}

					target = t;
				}
			}

			// A press on empty ground clears the lock.
			lockedTarget = target;

			// Locking any target while the tutorial finger still exists finishes the shoot
			// tutorial.
			if (lockedTarget != null && iconFinger != null)
			{
				CompleteTutorialShoot();
			}
		}
	}

	private void OnPointerUp (GameObject sender)
	{
		// Releases matter only for bomb placement.
		if (placingBomb)
		{
			PlaceBomb();
		}
	}

	private void FixedUpdate ()
	{
		// Returning here skips all movement, hit tests and shots, so the world freezes as soon as
		// BeginPause runs, even before the time scale reaches zero.
		if (paused)
		{
			return;
		}
		
		mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		if (lockedTarget != null)
		{
			crosshair.gameObject.SetActive(true);
			crosshair.transform.position = lockedTarget.hitPoint;
		}
		else
		{
			crosshair.gameObject.SetActive(false);
		}

		// Heroes fire only while shootingArea is enabled; movement and projectile updates below
		// run either way.
		if (shootingArea.enabled)
		{
			// Cheat auto-fire for the gunner at the locked target. It needs the gunner loaded,
			// ready and holding a lock.
			if (CheatSheet.autoShoot && gunner.state != Hero.State.Reload && gunner.IsShootReady() && lockedTarget != null)
			{
				// Targets within 4 units of the left edge, or not targetable, are not shot. The
				// lock then moves to the leftmost target further out, and the shot waits for a
				// later step.
				if (lockedTarget.targetable && lockedTarget.position.x > -MainCamera.GetHalfWidth() + 4f)
				{
					// Two angles are used. The one from the hero's position, converted to degrees,
					// turns the sprite. The one from shootingPoint, read after SetRotation and
					// kept in radians, aims the bullet.
					Vector2 positionDiff = lockedTarget.hitPoint - (Vector2)gunner.transform.position;
					float angle = Mathf.Atan2(positionDiff.y, positionDiff.x);
					float a = angle * 180 / Mathf.PI;
					gunner.SetRotation(a);
					positionDiff = lockedTarget.hitPoint - gunner.shootingPoint;
					angle = Mathf.Atan2(positionDiff.y, positionDiff.x);
					gunner.Shoot(angle);
					DisplayAmmo();
					Achievement.Submit(5, Achievement.Type.Sum, 1);
				}
				else
				{
					lockedTarget = GetNearestTarget(GetTargetableEnemyList(targetList), false);
				}
			}

			// The sniper fires on its own at the leftmost targetable enemy whenever it is loaded
			// and ready, with the same two-angle aiming.
			if (sniper != null && sniper.state != Hero.State.Reload && sniper.IsShootReady())
			{
				ITarget target = GetNearestTarget(GetTargetableEnemyList(targetList), false);

				if (target != null)
				{
					Vector2 positionDiff = target.hitPoint - (Vector2)sniper.transform.position;
					float angle = Mathf.Atan2(positionDiff.y, positionDiff.x);
					float a = angle * 180 / Mathf.PI;
					sniper.SetRotation(a);
					positionDiff = target.hitPoint - sniper.shootingPoint;
					angle = Mathf.Atan2(positionDiff.y, positionDiff.x);
					sniper.Shoot(angle);
					Achievement.Submit(6, Achievement.Type.Sum, 1);
				}
			}

			// The rocketeer also fires on its own, but picks targets at random among the
			// targetable enemies.
			if (rocketeer != null && rocketeer.state != Hero.State.Reload && rocketeer.IsShootReady())
			{
				List<ITarget> targetableList = GetTargetableEnemyList(targetList);

				if (targetableList.Count > 0)
				{
					int shootCount = 1;

					// On a skill roll the volley grows to skillValue rockets. The achievement
					// counts only the extra rockets, so a volley of 3 submits 2.
					if (Random.IsSuccess(rocketeer.skillChance))
					{
						shootCount = (int)rocketeer.skillValue;
						Achievement.Submit(10, Achievement.Type.Sum, shootCount - 1);
					}
				
					// This local list hides the targetList field inside this block. It holds only
					// the picks for this volley.
					List<ITarget> targetList = new List<ITarget>();
				
					for (int i = 0; i < shootCount; i++)
					{
						ITarget target = null;
					
						// Re-rolls while the pick is already taken and untaken targets remain.
						// With 3 rockets and 2 targets, the first two picks differ and the third
						// repeats one of them.
						do
						{
							target = targetableList[Random.Range(0, targetableList.Count)];
						}
						while (targetList.Contains(target) && targetableList.Count > targetList.Count);
					
						targetList.Add(target);
					}
					
					rocketeer.Shoot(targetList);
					Achievement.Submit(7, Achievement.Type.Sum, shootCount);
				}
			}
		}
		
		// Units walk toward the tower. An enemy that reaches it costs its damage in life and is
		// removed without dying, so it gives no gold, blood or kill achievement.
		foreach (ITarget t in targetList.ToArray())
		{
			if (t is Enemy)
			{
				Enemy enemy = t as Enemy;
				
				// Enemies in any other state, such as stunned or stopped, neither move nor reach
				// the goal on this step.
				if (enemy.state == Enemy.State.Idle || enemy.state == Enemy.State.Run)
				{
					enemy.Move();
				
					if (enemy.GoalReached())
					{
						ReduceLife(enemy.damage);
						RemoveEnemy(enemy);
					}
				}
			}
			else if (t is Refugee)
			{
				Refugee refugee = t as Refugee;
				refugee.Move();

				// A saved refugee restores life. When life is already full, it pays a share of the
				// stage reward instead: a reward of 200 at 10 percent gives (int)(200 × 10 / 100f)
				// = 20 gold.
				if (refugee.GoalReached())
				{
					refugeeSavedCount++;

					if (!IsMaxLife())
					{
						IncreaseLife(refugee.lifeReward);
					}
					else
					{
						int additionalGold = (int)(Stage.GetCurrentReward() * refugee.goldPercentageReward / 100f);
						AddGoldReward(additionalGold);
					}

					RemoveRefugee(refugee);
					Achievement.Submit(14, Achievement.Type.Max, refugeeSavedCount);
					Achievement.Submit(15, Achievement.Type.Sum, 1);
					Audio.PlaySfx("sfx refugee safe " + Random.GetInteger(1, 3));
				}
			}
		}
		
		foreach (Bullet bullet in bulletList.ToArray())
		{
			bullet.Move();
			
			// Bullets that leave the screen are removed before any hit test.
			if (bullet.IsOut())
			{
				RemoveBullet(bullet);
				continue;
			}
			
			// Collects every target this bullet overlaps, refugees included. Targets a piercing
			// bullet already passed through are skipped.
			List<ITarget> hitList = new List<ITarget>();

			foreach (ITarget t in targetList.ToArray())
			{
				if (bullet.piercing && bullet.IsPierced(t))
				{
					continue;
				}

				if (bullet.Hit(t))
				{
					hitList.Add(t);
				}
			}

			// Only the leftmost overlapped target takes the hit, even when several overlap.
			if (hitList.Count > 0)
			{
				ITarget target = GetNearestTarget(hitList, true);
				int damage = bullet.source.damage;
				Vector2 position = bullet.transform.position;
				AddEffectHit(position);

				// A critical multiplies damage by criticalMultiplier and truncates, so 15 damage
				// at 2.5 gives 37. Otherwise a plain hit label appears on a roll of 20.
				if (Random.IsSuccess(bullet.source.criticalChance))
				{
					damage = (int)(damage * criticalMultiplier);
					AddLabel(LabelType.Critical, position);
					Achievement.Submit(19, Achievement.Type.Sum, 1);
					Audio.PlaySfx("sfx critical " + Random.GetInteger(1, 2));

				}
				else if (Random.IsSuccess(20f))
				{
					AddLabel(LabelType.Hit, position);
				}

				//stun chance
				if (bullet.source.id == Hero.Id.Gunner && Random.IsSuccess(gunner.skillChance))
				{
					target.Stun(gunner.skillValue);
					AddLabel(LabelType.Stun, position);
					Achievement.Submit(8, Achievement.Type.Sum, 1);
				}

				// ReduceHp may trigger the target's death handler, which removes it from
				// targetList. That is why these loops iterate snapshot copies.
				target.ReduceHp(damage);

				// Only sniper bullets can be piercing, and the && keeps sniper from being read
				// otherwise. A bullet keeps flying until pierceCount reaches sniper.skillValue,
				// and the next hit after that removes it.
				if (bullet.piercing && bullet.pierceCount < sniper.skillValue)
				{
					bullet.Pierce(target);
					AddLabel(LabelType.Pierce, position);
					Achievement.Submit(9, Achievement.Type.Sum, 1);
				}
				else
				{
					RemoveBullet(bullet);
				}

				// Kill achievements are credited by which hero fired the killing bullet.
				if (target is Enemy && (target as Enemy).IsDead())
				{
					if (bullet.source.id == Hero.Id.Gunner)
					{
						Achievement.Submit(2, Achievement.Type.Sum, 1);
					}
					else if (bullet.source.id == Hero.Id.Sniper)
					{
						Achievement.Submit(3, Achievement.Type.Sum, 1);
					}
				}

				continue;
			}
		}

		foreach (Rocket rocket in rocketList.ToArray())
		{
			rocket.Move();

			if (rocket.IsOut())
			{
				RemoveRocket(rocket);
				continue;
			}

			// A rocket that arrives is removed and replaced by an area explosion. All rocket
			// damage comes from AddRocketExplosion.
			if (rocket.HitTarget())
			{
				AddRocketExplosion(rocket.transform.position);
				RemoveRocket(rocket);
				continue;
			}
		}

		if (placingBomb)
		{
			// The cursor follows the pointer on every step until release.
			MoveBombCursor(mousePosition);
		}
	}

	private void ReduceLife (int value)
	{
		// The guard keeps Lose from running again when more enemies arrive after life has already
		// hit zero.
		if (life > 0)
		{
			life -= value;

			// An enemy with damage 3 arriving at life 2 leaves life at 0, not −1.
			if (life < 0)
			{
				life = 0;
			}

			DisplayLife();
			Vector2 position = new Vector2(-MainCamera.GetHalfWidth() + 1f, -2.2f);
			
			// Only losses of 1, 2 or 3 have a label; other amounts change life silently.
			if (value == 1)
			{
				AddLabel(LabelType.DecreaseLife1, position);
			}
			else if (value == 2)
			{
				AddLabel(LabelType.DecreaseLife2, position);
			}
			else if (value == 3)
			{
				AddLabel(LabelType.DecreaseLife3, position);
			}

			if (life <= 0)
			{
				Lose();
			}

			Audio.PlaySfx("sfx bite");
			Audio.PlaySfx("sfx yell " + Random.GetInteger(1, 6));
		}
	}

	private void IncreaseLife (int value)
	{
		// Clamped at totalLife. A gain of +5 at 18 of 20 leaves 20, while the +5 label still
		// shows.
		life += value;

		if (life > totalLife)
		{
			life = totalLife;
		}

		DisplayLife();
		Vector2 position = new Vector2(-MainCamera.GetHalfWidth() + 1f, -2.2f);

		if (value == 1)
		{
			AddLabel(LabelType.IncreaseLife1, position);
		}
		else if (value == 2)
		{
			AddLabel(LabelType.IncreaseLife2, position);
		}
		else if (value == 5)
		{
			AddLabel(LabelType.IncreaseLife5, position);
		}

		Audio.PlaySfx("sfx increase life");
	}

	private bool IsMaxLife ()
	{
		// Exact equality is enough because IncreaseLife clamps at totalLife.
		return life == totalLife;
	}

	/// <summary>
	/// Nearest means leftmost, the smallest x, which is closest to the tower. Ties keep the earlier
	/// entry and an empty list gives null. Callers that pass false hand in refugee-free lists from
	/// GetTargetableEnemyList.
	/// </summary>
	private ITarget GetNearestTarget (List<ITarget> targetList, bool refugeeIncluded)
	{
		ITarget target = null;
		
		foreach (ITarget t in targetList.ToArray())
		{
			if (target == null)
			{
				target = t;
			}
			else if (!refugeeIncluded && t is Refugee)
			{
				continue;
			}
			else if (t.position.x < target.position.x)
			{
				target = t;
			}
		}

		return target;
	}

	/// <summary>
	/// Keeps non-refugees that are targetable and more than 4 units right of the left edge. This is
	/// the same cutoff the auto-fire check uses.
	/// </summary>
	private List<ITarget> GetTargetableEnemyList (List<ITarget> targetList)
	{
		List<ITarget> targetableList = new List<ITarget>();

		foreach (ITarget t in targetList.ToArray())
		{
			if (!(t is Refugee) && t.targetable && t.position.x > -MainCamera.GetHalfWidth() + 4f)
			{
				targetableList.Add(t);
			}
		}

		return targetableList;
	}

	private void OnGunnerReloadTick (int reloadStep)
	{
		// Shows the reload meter and holds it on the frame for the current reload step.
		lwfReload.transform.parent.gameObject.SetActive(true);
		lwfReload.GotoAndStopMovie("mc", reloadStep, false);
	}

	private void OnGunnerReloadComplete (Hero hero)
	{
		DisplayAmmo();
		// Plays the complete segment. Its complete event, handled by OnLWFReloadComplete, hides
		// the meter again.
		lwfReload.GotoAndPlayMovie("mc", "complete", false);
	}

	private void OnLWFReloadComplete (LWF.Movie movie, LWF.Button button)
	{
		lwfReload.transform.parent.gameObject.SetActive(false);
	}

	private void AddEnemy (Enemy.Id id, Vector2 position)
	{
		Enemy enemy = Object.Instantiate(prefabs.enemy).GetComponent<Enemy>();
		enemy.Initialize(id);
		enemy.transform.position = position;
		enemy.onDead += OnEnemyDead;
		targetList.Add(enemy);

		// Casting types get the matching handler. RemoveEnemy removes all three unconditionally,
		// since removing a delegate that was never added does nothing.
		switch (id)
		{
		case Enemy.Id.Summoner:
			enemy.onCast += OnEnemySummon;
			break;
		case Enemy.Id.Healer:
			enemy.onCast += OnEnemyHeal;
			break;
		case Enemy.Id.Hacker:
			enemy.onCast += OnEnemySpeedBoost;
			break;
		}
		
		// Depth follows y, so lower enemies draw in front of higher ones.
		enemy.SetDepth(position.y);

		// The first sighting of any type except Ghoul marks it introduced. This happens even when
		// ShowWindowNewEnemy returns early because another intro window is still open.
		if (!EnemyStatus.IsIntroduced(id) && id != Enemy.Id.Ghoul)
		{
			ShowWindowNewEnemy(id);
			EnemyStatus.Introduce(id);

			// Shown once per save. A finger icon is parented to this enemy so it follows it;
			// locking a target or the 20 s timer ends the tutorial.
			if (Data.tutorialShootIntroduced == false)
			{
				tutorialShoot.SetActive(true);
				iconFinger = Object.Instantiate(prefabs.iconFinger);
				iconFinger.transform.parent = enemy.transform;
				iconFinger.transform.localPosition = new Vector2(0.35f, 0.0f);
				Data.tutorialShootIntroduced = true;
				Invoke("CompleteTutorialShoot", 20.0f);
			}
		}
	}

	/// <summary>
	/// Used both for kills and for enemies that reach the tower.
	/// </summary>
	private void RemoveEnemy (Enemy enemy)
	{
		enemy.onDead -= OnEnemyDead;
		enemy.onCast -= OnEnemySummon;
		enemy.onCast -= OnEnemyHeal;
		enemy.onCast -= OnEnemySpeedBoost;
		targetList.Remove(enemy);
		Destroy(enemy.gameObject);

		// The lock moves to the leftmost remaining targetable enemy, or becomes null.
		if (lockedTarget == enemy)
		{
			lockedTarget = GetNearestTarget(GetTargetableEnemyList(targetList), false);
		}

		// Survival has no end check; other stages may finish once their wave is spent.
		if (!Stage.IsSurvival())
		{
			CheckCompletion();
			CheckUnitsLeft();
		}
	}

	private void OnEnemyDead (Enemy enemy)
	{
		// An Adult leaves a Child at its position. On the final stage this happens only while the
		// boss is targetable, and the short-circuit means boss is read only there.
		if (enemy.id == Enemy.Id.Adult)
		{
			if (!Stage.IsFinal() || boss.targetable)
			{
				AddEnemy(Enemy.Id.Child, enemy.transform.position);
			}
		}

		// The added gold is scaled by goldDropMultiplier and truncated, while the popup shows the
		// enemy's base gold: 10 gold at 1.25 adds 12 and shows 10.
		if (Random.IsSuccess(goldDropChance))
		{
			droppedGold += (int)(enemy.gold * goldDropMultiplier);
			AddEffectGoldDrop(enemy.hitPoint, enemy.gold);
		}

		AddBlood(enemy);
		// The enemy's fields are still read after RemoveEnemy, because Destroy only takes effect
		// later in the frame.
		RemoveEnemy(enemy);

		if (enemy.id == Enemy.Id.Giant || enemy.id == Enemy.Id.MegaGiant || enemy.id == Enemy.Id.GigaGiant || enemy.id == Enemy.Id.Adult)
		{
			Achievement.Submit(16, Achievement.Type.Sum, 1);
		}
		else if (enemy.id == Enemy.Id.Flyer || enemy.id == Enemy.Id.MegaFlyer || enemy.id == Enemy.Id.GigaFlyer)
		{
			Achievement.Submit(17, Achievement.Type.Sum, 1);
		}
		
		Achievement.Submit(18, Achievement.Type.Sum, 1);
	}

	private void OnEnemySummon (Enemy enemy)
	{
		// Each summoned enemy enters at the right edge on the ground band, with an id cast from
		// the 0 or 1 result.
		int count = Random.GetInteger(2, 3);

		for (int i = 0; i < count; i++)
		{
			Vector2 position = new Vector2(MainCamera.GetHalfWidth() + 0.5f, Random.GetFloat(-1.2f, -3.2f));
			AddEnemy((Enemy.Id)Random.GetInteger(0, 1), position);
		}
	}

	private void OnEnemyHeal (Enemy enemy)
	{
		// Heals every enemy within 2 units across and 1 unit up or down of the caster, the caster
		// included, by a fifth of its max hp, truncated: maxHp 55 heals 11.
		foreach (ITarget t in targetList.ToArray())
		{
			if (t is Enemy)
			{
				Enemy e = t as Enemy;
				Vector2 distance = enemy.position - e.position;

				if (Mathf.Abs(distance.x) < 2.0f && Mathf.Abs(distance.y) < 1.0f)
				{
					int value = (int)(e.maxHp * 0.2f);
					e.IncreaseHp(value);
					AddLabel(LabelType.Heal, e.hitPoint);
				}
			}
		}

		Audio.PlaySfx("sfx enemy heal");
	}

	private void OnEnemySpeedBoost(Enemy enemy)
	{
		// Uses the same box as the heal, caster included, and applies a fixed SpeedUp(2f, 2f) to
		// each enemy inside it.
		foreach (ITarget t in targetList.ToArray())
		{
			if (t is Enemy)
			{
				Enemy e = t as Enemy;
				Vector2 distance = enemy.position - e.position;

				if (Mathf.Abs(distance.x) < 2.0f && Mathf.Abs(distance.y) < 1.0f)
				{
					e.SpeedUp(2f, 2f);
					AddLabel(LabelType.SpeedUp, e.hitPoint);
				}
			}
		}
	}

	private void AddRefugee (Refugee.Id id, Vector2 position)
	{
		Refugee refugee = Object.Instantiate(prefabs.refugee).GetComponent<Refugee>();
		refugee.Initialize(id);
		refugee.transform.position = position;
		refugee.onDead += OnRefugeeDead;
		// Refugees join targetList, so stray bullets and explosions can hit them, and completion
		// waits on them.
		targetList.Add(refugee);
		refugee.SetDepth(position.y);

		if (!RefugeeStatus.IsIntroduced(id))
		{
			ShowWindowNewRefugee(id);
			RefugeeStatus.Introduce(id);
		}
	}

	/// <summary>
	/// Saving and death both end here. The stage cannot complete until the last refugee is gone.
	/// </summary>
	private void RemoveRefugee (Refugee refugee)
	{
		refugee.onDead -= OnRefugeeDead;
		targetList.Remove(refugee);
		Destroy(refugee.gameObject);

		if (!Stage.IsSurvival())
		{
			CheckCompletion();
		}
	}

	private void OnRefugeeDead (Refugee refugee)
	{
		AddBlood(refugee);
		RemoveRefugee(refugee);
		Audio.PlaySfx("sfx refugee dead");
	}

	private void AddGoldReward (int value)
	{
		// Counted with drop gold, so it is paid with the summary like any other battle gold.
		droppedGold += value;
		Vector2 position = new Vector2(-MainCamera.GetHalfWidth() + 1f, -2.2f);
		AddEffectGoldReward(position, value);
		Audio.PlaySfx("sfx reward gold");
	}

	private void AddBullet (Hero source, ITarget target, Vector2 position, float angle, float speed)
	{
		Bullet bullet = Object.Instantiate(prefabs.bullet).GetComponent<Bullet>();
		bullet.transform.position = position;
		bullet.Initialize(source, angle, speed);

		// Piercing is rolled once per sniper bullet at creation. The pierce achievement is
		// submitted here and again on each actual pierce in FixedUpdate.
		if (source.id == Hero.Id.Sniper && Random.IsSuccess(sniper.skillChance))
		{
			bullet.ActivatePiercing();
			Achievement.Submit(9, Achievement.Type.Sum, 1);
		}

		bulletList.Add(bullet);
	}

	private void RemoveBullet (Bullet bullet)
	{
		bulletList.Remove(bullet);
		Destroy(bullet.gameObject);
	}

	private void AddRocket  (Hero source, ITarget target, Vector2 position, float angle, float speed)
	{
		Rocket rocket = Object.Instantiate(prefabs.rocket).GetComponent<Rocket>();
		rocket.transform.position = position;
		rocket.Initialize(source, target, angle, speed);
		// Tracked in rocketList so FixedUpdate moves the rocket and turns its arrival into an
		// explosion.
		rocketList.Add(rocket);
	}

	private void RemoveRocket (Rocket rocket)
	{
		rocketList.Remove(rocket);
		Destroy(rocket.gameObject);
	}

	private void AddRocketExplosion (Vector2 position)
	{
		// The test is a box, not a circle: a target is hit when its hit point lies within radius.x
		// across and radius.y vertically. Every target type in range can be hit, refugees
		// included.
		Vector2 radius = Rocket.GetRadius();
		GameObject explosion = Object.Instantiate(prefabs.rocketExplosion);
		explosion.transform.position = position;

		foreach (ITarget t in targetList.ToArray())
		{
			Vector2 distance = (Vector2)explosion.transform.position - t.hitPoint;

			if (Mathf.Abs(distance.x) < radius.x && Mathf.Abs(distance.y) < radius.y)
			{
				int damage = rocketeer.damage;
				Vector2 hitPoint = t.hitPoint;

				// Each target in range rolls its own critical using the rocketeer's chance.
				if (Random.IsSuccess(rocketeer.criticalChance))
				{
					damage = (int)(damage * criticalMultiplier);
					AddLabel(LabelType.Critical, hitPoint);
					Achievement.Submit(19, Achievement.Type.Sum, 1);
					Audio.PlaySfx("sfx critical " + Random.GetInteger(1, 2));
				}
				else if (Random.IsSuccess(20f))
				{
					AddLabel(LabelType.Hit, hitPoint);
				}
				
				t.ReduceHp(damage);

				if (t is Enemy && (t as Enemy).IsDead())
				{
					Achievement.Submit(4, Achievement.Type.Sum, 1);
				}
			}
		}

		Audio.PlaySfx("sfx rocket explosion");
	}

	private void AddBoss ()
	{
		// The boss replaces the miniboss at the same spot, placed 0.01 higher. It is created by
		// the miniboss transform trigger during the opening cinematic.
		boss = (Object.Instantiate(Resources.Load("Prefabs/Boss")) as GameObject).GetComponent<Boss>();
		boss.transform.position = miniboss.transform.position + new Vector3(0, 0.01f);
		boss.SetDepth(boss.transform.position.y);
		boss.onHpChanged += OnBossHpChanged;
		boss.onCast += OnBossCast;
		boss.onDead += OnBossDead;
		targetList.Add(boss);
	}
	
	private void OnBossHpChanged (int value)
	{
		// The cast to float comes first; integer division would give 0 for any hp below max. For
		// example, 300 of 1200 fills a quarter.
		hud.bossHpBar.fillAmount = (float)value / boss.maxHp;
	}

	private void OnBossCast (Boss boss)
	{
		switch (boss.action)
		{
		case Boss.Action.Summon:
			// A summon burst spawns GetSummonCount enemies, the first one immediately, then one
			// every GetSummonInterval seconds.
			bossSummonCount = boss.GetSummonCount();
			InvokeRepeating("OnBossSummon", 0.0f, boss.GetSummonInterval());
			break;
		case Boss.Action.CallTomb:
			// A CallTomb while a tomb already stands heals that tomb by a fresh tomb's hp instead
			// of adding a second tomb.
			if (tomb == null)
			{
				AddTomb();
			}
			else
			{
				tomb.IncreaseHp(boss.GetTombHp());
				AddLabel(LabelType.Heal, tomb.hitPoint);
			}
			break;
		case Boss.Action.Heal:
			// Unlike the Healer enemy, the boss heal has no range: every enemy on the field gains
			// GetHealAmount of its max hp, truncated.
			foreach (ITarget t in targetList.ToArray())
			{
				if (t is Enemy)
				{
					Enemy e = t as Enemy;
					int value = (int)(e.maxHp * boss.GetHealAmount());
					e.IncreaseHp(value);
					AddLabel(LabelType.Heal, e.hitPoint);
				}
			}

			Audio.PlaySfx("sfx enemy heal");

			break;
		case Boss.Action.SpeedBoost:
			// Speeds up every enemy on the field, with no range limit.
			foreach (ITarget t in targetList.ToArray())
			{
				if (t is Enemy)
				{
					Enemy e = t as Enemy;
					e.SpeedUp(boss.GetSpeedUpMultiplier(), boss.GetSpeedUpDuration());
					AddLabel(LabelType.SpeedUp, e.hitPoint);
				}
			}
			break;
		}
	}
	
	private void OnBossSummon ()
	{
		Enemy.Id enemyId;

		do
		{
			// The id is drawn from the 6 to 19 bounds and re-rolled while it comes up as Child.
			enemyId = (Enemy.Id)Random.GetInteger(6, 19);
		}
		while (enemyId == Enemy.Id.Child);

		float y;

		// Flyers enter high, between y 1.8 and 4.2; all others enter on the ground band between
		// −1.2 and −3.2.
		if (enemyId == Enemy.Id.Flyer || enemyId == Enemy.Id.MegaFlyer || enemyId == Enemy.Id.GigaFlyer)
		{
			y = Random.GetFloat(1.8f, 4.2f);
		}
		else
		{
			y = Random.GetFloat(-1.2f, -3.2f);
		}

		AddEnemy(enemyId, new Vector2(spawnPoint, y));
		bossSummonCount--;

		// Stops the repeat once the burst is spent.
		if (bossSummonCount <= 0)
		{
			CancelInvoke("OnBossSummon");
		}
	}
	
	private void OnBossDead (Boss boss)
	{
		if (lockedTarget == boss)
		{
			lockedTarget = null;
		}

		// Clears the field: every enemy and refugee is killed, and a standing tomb then takes
		// int.MaxValue damage.
		foreach (ITarget t in targetList.ToArray())
		{
			if (t is Enemy)
			{
				Enemy enemy = t as Enemy;
				enemy.Kill();
			}
			else if (t is Refugee)
			{
				Refugee refugee = t as Refugee;
				refugee.Kill();
			}
		}

		if (tomb != null && tomb.targetable)
		{
			tomb.ReduceHp(int.MaxValue);
		}

		boss.onHpChanged -= OnBossHpChanged;
		boss.onCast -= OnBossCast;
		boss.onDead -= OnBossDead;
		// The boss is taken out of targetList here directly, since it has no Remove helper.
		targetList.Remove(boss);
		CancelInvoke("OnBossSummon");
		// Shooting stops and the cinematic overlay returns for the ending.
		shootingArea.enabled = false;
		AddCinematicOverlay();

		for (int i = 0; i < 3; i++)
		{
			Audio.PlaySfx("sfx blood " + Random.GetInteger(1, 3));
		}

		// Timed ending: an explosion sound every 0.13 s until 4 s, the transform effect at 4.3 s,
		// the missing heroes at 5 s, and the closing cinematic at 9 s.
		Invoke("AddEffectTransform", 4.3f);
		Invoke("AddHeroes", 5.0f);
		Invoke("StartFinalStageClosing", 9.0f);
		InvokeRepeating("PlaySfxBossExplode1", 0.0f, 0.13f);
		Invoke("PlaySfxBossExplode2", 4.0f);
	}

	private void AddTomb ()
	{
		// The tomb sits GetTombRange of the way from the boss toward towerPoint. With the boss at
		// x 6, towerPoint at −6 and a range of 0.5, it lands at x 0.
		float xDistance = towerPoint - boss.position.x;
		tomb = (Object.Instantiate(Resources.Load("Prefabs/Tomb")) as GameObject).GetComponent<Tomb>();
		tomb.Initialize(boss.GetTombHp(), boss.GetTombSize());
		tomb.transform.position = boss.position + new Vector2(xDistance * boss.GetTombRange(), -0.01f);
		tomb.SetDepth(tomb.transform.position.y);
		tomb.onDestroy += OnTombDestroy;
		targetList.Add(tomb);
		// Ghouls start appearing around the tomb after 0.7 s, then every GetTombInterval seconds
		// until the tomb is destroyed.
		InvokeRepeating("OnTombSpawn", 0.7f, boss.GetTombInterval());
	}
	
	private void OnTombSpawn ()
	{
		// Ghouls appear within 1.5 units across and 1 unit up or down of the tomb. AddEnemy never
		// shows them an intro window.
		AddEnemy(Enemy.Id.Ghoul, tomb.transform.position + new Vector3(Random.GetFloat(-1.5f, 1.5f), Random.GetFloat(-1.0f, 1.0f)));
	}

	private void OnTombDestroy (Tomb tomb)
	{
		// Removing the tomb from targetList and cancelling its spawns stops new ghouls; ghouls
		// already out stay.
		tomb.onDestroy -= OnTombDestroy;
		targetList.Remove(tomb);

		if (lockedTarget == tomb)
		{
			lockedTarget = GetNearestTarget(GetTargetableEnemyList(targetList), false);
		}

		CancelInvoke("OnTombSpawn");
	}

	private void OnActivateAbility (Ability.Id id)
	{
		switch (id)
		{
		// Bomb only arms here; its cooldown starts at placement. Stop and Missile start their
		// cooldowns at once.
		case Ability.Id.Bomb:
			bombActivated = true;
			Achievement.Submit(11, Achievement.Type.Sum, 1);
			break;
		case Ability.Id.Stop:
			stopLine = -MainCamera.GetHalfWidth() + 2f;
			// The sweep ticks every 0.1 s starting now; StopEnemies cancels itself once the line
			// passes spawnPoint.
			InvokeRepeating("StopEnemies", 0.0f, 0.1f);
			abilityList[(int)Ability.Id.Stop].StartCooldown();
			Audio.PlaySfx("sfx stop");
			Achievement.Submit(12, Achievement.Type.Sum, 1);
			break;
		case Ability.Id.Missile:
			missileCount = 0;
			totalMissile = Ability.GetMissileCount();
			// Missiles drop one every 1.5 s starting now, and AddMissile cancels the repeat after
			// totalMissile.
			InvokeRepeating("AddMissile", 0.0f, 1.5f);
			abilityList[(int)Ability.Id.Missile].StartCooldown();
			Achievement.Submit(13, Achievement.Type.Sum, 1);
			break;
		}
	}

	private void AddBombCursor ()
	{
		placingBomb = true;
		bombCursor = Object.Instantiate(prefabs.bombCursor).transform;
		// Parented to the canvas without keeping its world position; MoveBombCursor then sets its
		// world position from the pointer.
		bombCursor.SetParent(canvas, false);
	}

	private void MoveBombCursor (Vector2 position)
	{
		bombCursor.position = position;
	}

	private void PlaceBomb ()
	{
		bombActivated = false;
		placingBomb = false;
		// The bomb is placed at the cursor's last position and explodes when its animation's
		// complete event fires. Because the cooldown starts only here, arming without pressing
		// spends nothing.
		bomb = Object.Instantiate(prefabs.bomb).transform;
		bomb.position = bombCursor.position;
		bomb.FindChild("LWF").GetComponent<LWFLoader>().AddEventHandler("complete", OnBombExplode);
		abilityList[(int)Ability.Id.Bomb].StartCooldown();
		Destroy(bombCursor.gameObject);
		Audio.PlaySfx("sfx bomb");
	}

	private void OnBombExplode (LWF.Movie movie, LWF.Button button)
	{
		// Damage is applied at the explosion first, then the bomb object is destroyed.
		AddBombExplosion(bomb.position);
		Destroy(bomb.gameObject);
	}

	private void AddBombExplosion (Vector2 position)
	{
		// Uses the same box test as the rocket explosion. The stun applies only when the stun
		// duration is positive, and the damage is flat, with no critical roll.
		Vector2 radius = Ability.GetBombRadius();
		GameObject explosion = Object.Instantiate(prefabs.bombExplosion);
		explosion.transform.position = position;
		int damage = Ability.GetBombDamage();
		float stunDuration = Ability.GetBombStunDuration();

		foreach (ITarget t in targetList.ToArray())
		{
			Vector2 distance = position - t.hitPoint;

			if (Mathf.Abs(distance.x) < radius.x && Mathf.Abs(distance.y) < radius.y)
			{
				if (stunDuration > 0.0f)
				{
					t.Stun(stunDuration);
					AddLabel(LabelType.Stun, t.hitPoint);
				}

				t.ReduceHp(damage);
			}
		}
	}

	private void StopEnemies ()
	{
		// With a half width of 8, the line starts at −6 and each tick moves it one unit right
		// before testing. The tested lines run from −5 to 9, fifteen ticks over about 1.5 s, and
		// the next tick cancels the repeat.
		if (stopLine < spawnPoint)
		{
			stopLine++;
			float duration = Ability.GetStopDuration();

			foreach (ITarget t in targetList.ToArray())
			{
				// A target that is still stopped is not caught again on the next tick.
				if (t.IsStopped())
				{
					continue;
				}

				if (t.position.x <= stopLine)
				{
					// Only targets that are an Enemy roll the death chance; all others in the
					// swept area are stopped for the ability's duration.
					int deathChance = Ability.GetStopDeathChance();
	
					if (t is Enemy && Random.IsSuccess(deathChance))
					{
						AddLabel(LabelType.Death, t.hitPoint);
						t.ReduceHp(int.MaxValue);
					}
					else
					{
						AddLabel(LabelType.Stun, t.hitPoint);
						t.Stop(duration);
					}
				}
			}
		}
		else
		{
			CancelInvoke("StopEnemies");
		}
	}

	private void AddMissile ()
	{
		Missile missile = Object.Instantiate(prefabs.missile).GetComponent<Missile>();
		missile.onTrigger += OnMissileExplode;
		// Spread order for up to five drops: successive missiles land at slot offsets 0, 2, 4, 1
		// and 3 times space. For example, the second missile lands two spaces right of the first.
		float[] divider = { 0, 2, 4, 1, 3 };
		float space = MainCamera.GetWidthScale() * 2.5f;
		// The base x is 5.5 units right of the left edge, and y is random within the ground band.
		Vector2 position = new Vector2(-MainCamera.GetHalfWidth() + 5.5f + divider[missileCount] * space, Random.GetFloat(-1.5f, -2.9f));
		missile.Initialize(position, 2f);
		Audio.PlaySfx("sfx missile");

		if (++missileCount >= totalMissile)
		{
			CancelInvoke("AddMissile");
		}
	}

	private void OnMissileExplode (Missile missile)
	{
		// Uses <= and each target's position rather than hitPoint, unlike the rocket and bomb
		// tests. Refugees in range are hurt too.
		missile.onTrigger -= OnMissileExplode;
		int damage = Ability.GetMissileDamage();
		Vector2 radius = Ability.GetMissileRadius();

		foreach (ITarget t in targetList.ToArray())
		{
			Vector2 difference = (Vector2)missile.transform.position - t.position;

			if (Mathf.Abs(difference.x) <= radius.x && Mathf.Abs(difference.y) <= radius.y)
			{
				t.ReduceHp(damage);
			}
		}
	}

	private void AddEffectHit (Vector2 position)
	{
		GameObject effect = Object.Instantiate(prefabs.effectHit);
		effect.transform.position = position;
	}

	private void AddEffectGoldDrop (Vector2 position, int value)
	{
		GameObject effect = Object.Instantiate(prefabs.effectGoldDrop);
		// Gold popups live on the UI canvas, while the world position is still set directly.
		effect.transform.SetParent(canvas, false);
		effect.transform.position = position;
		effect.transform.FindChild("Text").GetComponent<Text>().text = value.ToString();
	}

	private void AddEffectGoldReward (Vector2 position, int value)
	{
		GameObject effect = Object.Instantiate(prefabs.effectGoldReward);
		effect.transform.SetParent(canvas, false);
		effect.transform.position = position;
		effect.transform.FindChild("Text").GetComponent<Text>().text = value.ToString();
	}

	private void AddBlood (Enemy enemy)
	{
		// The blood effect uses the victim's blood type and copies its sorting order, so it draws
		// at the same depth.
		GameObject effect = Object.Instantiate(prefabs.blood);
		LWFLoader loader = effect.transform.FindChild("LWF").GetComponent<LWFLoader>();
		loader.Load("blood " + enemy.bloodType);
		loader.sortingOrder = enemy.transform.FindChild("LWF").GetComponent<LWFObject>().sortingOrder;
		effect.transform.position = enemy.transform.position;
	}

	private void AddBlood (Refugee refugee)
	{
		GameObject effect = Object.Instantiate(prefabs.blood);
		LWFLoader loader = effect.transform.FindChild("LWF").GetComponent<LWFLoader>();
		loader.Load("blood " + refugee.bloodType);
		loader.sortingOrder = refugee.transform.FindChild("LWF").GetComponent<LWFObject>().sortingOrder;
		effect.transform.position = refugee.transform.position;
	}

	private void AddLabel (LabelType labelType, Vector2 position)
	{
		// Hit picks one of the numbered hit variants at random; every other type maps to a single
		// fixed file.
		string filename = string.Empty;

		switch (labelType)
		{
		case LabelType.Hit:
			filename = "label hit " + Random.GetInteger(1, 3);
			break;
		case LabelType.Critical:
			filename = "label critical";
			break;
		case LabelType.Stun:
			filename = "label stun";
			break;
		case LabelType.Pierce:
			filename = "label piercing";
			break;
		case LabelType.Death:
			filename = "label death";
			break;
		case LabelType.Heal:
			filename = "label heal";
			break;
		case LabelType.SpeedUp:
			filename = "label speed up";
			break;
		case LabelType.IncreaseLife1:
			filename = "label increase life 1";
			break;
		case LabelType.IncreaseLife2:
			filename = "label increase life 2";
			break;
		case LabelType.IncreaseLife5:
			filename = "label increase life 5";
			break;
		case LabelType.DecreaseLife1:
			filename = "label decrease life 1";
			break;
		case LabelType.DecreaseLife2:
			filename = "label decrease life 2";
			break;
		case LabelType.DecreaseLife3:
			filename = "label decrease life 3";
			break;
		case LabelType.RefreshCooldown:
			filename = "label refresh cooldown";
			break;
		}

		GameObject label = Object.Instantiate(prefabs.label);
		label.transform.FindChild("LWF").GetComponent<LWFLoader>().Load(filename);
		label.transform.position = position;
	}

	private void SpawnEnemy ()
	{
		// Stage.SpawnEnemy chooses the id and advances the wave, which is why DisplayProgress
		// follows each spawn.
		if (!Stage.IsEnd())
		{
			Enemy.Id id = Stage.SpawnEnemy();
			float y;

			// Flyers enter high and everything else enters on the ground band, the same split the
			// boss summon uses.
			if (id == Enemy.Id.Flyer || id == Enemy.Id.MegaFlyer || id == Enemy.Id.GigaFlyer)
			{
				y = Random.GetFloat(1.8f, 4.2f);
			}
			else
			{
				y = Random.GetFloat(-1.2f, -3.2f);
			}

			Vector2 position = new Vector2(spawnPoint, y);
			AddEnemy(id, position);
			DisplayProgress();
		}
		else
		{
			// When the wave is spent, spawning stops. Survival instead moves to the next wave and
			// restarts at once with that wave's interval.
			CancelInvoke("SpawnEnemy");

			if (Stage.IsSurvival())
			{
				Stage.NextSurvivalWave();
				DisplayStage();
				InvokeRepeating("SpawnEnemy", 0.0f, Stage.GetCurrentInterval());
			}
		}
	}

	private void SpawnRefugee ()
	{
		// Checks paused itself, because BeginPause sets paused before the time scale reaches zero
		// and the repeat could still fire in between.
		if (!Stage.IsEnd() && !paused && Random.IsSuccess(refugeeChance))
		{
			// A successful roll picks a super refugee; otherwise a normal one appears on the
			// ground band.
			Refugee.Id id = Random.IsSuccess(superRefugeeChance) ? Refugee.Id.Super : Refugee.Id.Normal;
			Vector2 position = new Vector2(spawnPoint, Random.GetFloat(-1.2f, -3.2f));
			AddRefugee(id, position);
		}
	}

	private void CheckIntroduction ()
	{
		// The very first battle shows the objective window instead. Afterwards, at most one new
		// ability window appears: the lowest-id ability that is still locked but whose unlocking
		// stage is unlocked.
		if (!Data.objectiveIntroduced)
		{
			ShowWindowIntroduction();
			Data.objectiveIntroduced = true;
		}
		else
		{
			for (int i = 0; i < Ability.TotalAbilities; i++)
			{
				Ability.Id id = (Ability.Id)i;

				if (!Ability.IsUnlocked(id) && Stage.IsUnlocked(Ability.GetUnlockingStage(id)))
				{
					ShowWindowNewAbility(id);
					break;
				}
			}
		}
	}

	private void OnClickItems ()
	{
		if (!itemsOpened)
		{
			for (int i = 1; i < hud.buttonItemList.Length; i++)
			{
				// Opening fans the items out with staggered tweens. Slot 1 moves down 1.65 in 0.3
				// s, and slot 2 moves down 3.0 in 0.6 s. Closing pulls each slot back to the items
				// button and fades it out.
				float duration = i * 0.3f;
				Tween.FadeTo(hud.buttonItemList[i].gameObject, 1.0f, duration);
				Tween.MoveTo(hud.buttonItemList[i].gameObject, hud.buttonItemList[i].transform.position - new Vector3(0, 1.65f + ((i - 1) * 1.35f), 0), duration);
			}
		}
		else
		{
			for (int i = 1; i < hud.buttonItemList.Length; i++)
			{
				float duration = i * 0.3f;
				Tween.FadeTo(hud.buttonItemList[i].gameObject, 0.0f, duration);
				Tween.MoveTo(hud.buttonItemList[i].gameObject, hud.buttonItems.transform.position, duration);
			}
		}
		
		itemsOpened = !itemsOpened;
		hud.buttonItems.transform.FindChild("Selection").gameObject.SetActive(itemsOpened);
		Audio.PlaySfx("sfx click");
	}

	private void OnClickItem ()
	{
		// Expects each item button to be named with the Button Item prefix followed by its numeric
		// item id. The pressed button is read from the event system's current selection.
		string name = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;
		Item.Id id = (Item.Id)int.Parse(GlobalServices.Substring(name, "Button Item "));

		// An empty stock only plays the click sound.
		if (Item.GetStock(id) > 0)
		{
			UseItem(id);
		}

		Audio.PlaySfx("sfx click item");
	}
	
	private void UseItem (Item.Id id)
	{
		switch (id)
		{
		case Item.Id.Heal:
			// Heal goes through IncreaseLife, so it clamps at full life.
			int value = Item.GetValue(Item.Id.Heal);
			IncreaseLife(value);
			break;
		case Item.Id.Refresh:
			// Refresh clears every ability's cooldown at once.
			for (int i = 0; i < Ability.TotalAbilities; i++)
			{
				abilityList[i].RefreshCooldown();
			}
			AddLabel(LabelType.RefreshCooldown, new Vector2(-MainCamera.GetHalfWidth() + 2.75f, -3.75f));
			Audio.PlaySfx("sfx refresh cooldown");
			break;
		case Item.Id.Robot:
			// The robot's damage comes later, from the trigger event in its animation; the sound
			// cues are timed to that animation.
			robot = (Object.Instantiate(Resources.Load("Prefabs/Robot")) as GameObject);
			robot.transform.FindChild("LWF").GetComponent<LWFLoader>().AddEventHandler("trigger", OnRobotTrigger);
			robot.transform.position = new Vector3(-MainCamera.GetHalfWidth() + 4.5f, -3f, 0);
			Invoke("PlaySfxRobotAppear", 0.13f);
			Invoke("PlaySfxRobotShot", 1.0f);
			Invoke("PlaySfxRobotDisappear", 2.5f);
			break;
		}

		// Item.Use runs after the effect, for any id reaching this switch, and DisplayItems
		// refreshes the stock counts.
		Item.Use(id);
		DisplayItems();
	}

	private void OnRobotTrigger (LWF.Movie movie, LWF.Button button)
	{
		foreach (ITarget t in targetList.ToArray())
		{
			if (t is Enemy)
			{
				Enemy e = t as Enemy;

				// The robot kills only ground enemies standing at least one unit right of the
				// robot's x.
				if (!e.IsFlying() && e.transform.position.x >= robot.transform.position.x + 1.0f)
				{
					e.Kill();
				}
			}
		}

		for (int i = 0; i < 3; i++)
		{
			Audio.PlaySfx("sfx blood " + Random.GetInteger(1, 3));
		}

		Audio.PlaySfx("sfx robot explosion");
	}

	private void PlaySfxRobotAppear ()
	{
		Audio.PlaySfx("sfx robot appear");
	}

	private void PlaySfxRobotShot ()
	{
		Audio.PlaySfx("sfx robot shot");
	}

	private void PlaySfxRobotDisappear ()
	{
		Audio.PlaySfx("sfx robot disappear");
	}

	private void DisplayLife ()
	{
		// Shows current and maximum life, each formatted to two digits by ShowDigit.
		hud.textLife.text = GlobalServices.ShowDigit(life, 2) + " / " + GlobalServices.ShowDigit(totalLife, 2);
	}

	private void DisplayAmmo ()
	{
		hud.textAmmo.text = GlobalServices.ShowDigit(gunner.ammo, 2) + " / " + GlobalServices.ShowDigit(gunner.ammoCapacity, 2);
	}

	private void DisplayStage ()
	{
		// The progress bar is hidden on the final stage and in survival, which show a title or
		// wave number instead.
		if (Stage.IsFinal())
		{
			hud.textStage.text = "FINAL STAGE";
			hud.progressBar.gameObject.SetActive(false);
		}
		else if (Stage.IsSurvival())
		{
			hud.textStage.text = "WAVE " + Stage.GetCurrentWave();
			hud.progressBar.gameObject.SetActive(false);
		}
		else
		{
			hud.textStage.text = "STAGE " + GlobalServices.ShowDigit(Stage.GetSelectedStage(), 2);
		}
	}

	private void DisplayProgress ()
	{
		hud.progressBar.fillAmount = Stage.GetCurrentProgress();
	}

	private void DisplayItems ()
	{
		for (int i = 1; i < Item.TotalItems; i++)
		{
			hud.buttonItemList[i].transform.FindChild("Text Stock").GetComponent<Text>().text = "x " + Item.GetStock((Item.Id)i);
		}
	}

	private void CheckCompletion ()
	{
		// Win is scheduled one second later. Each removal that empties the list after the wave has
		// ended calls this.
		if (Stage.IsEnd() && targetList.Count == 0)
		{
			Invoke("Win", 1.0f);
		}
	}

	private void CheckUnitsLeft ()
	{
		// When only refugees remain after the last spawn, they are sped up so the list empties and
		// CheckCompletion can fire sooner.
		if (Stage.IsEnd())
		{
			bool allRefugees = true;
			
			foreach (ITarget t in targetList.ToArray())
			{
				if (!(t is Refugee))
				{
					allRefugees = false;
					break;
				}
			}

			if (allRefugees)
			{
				foreach (ITarget t in targetList.ToArray())
				{
					(t as Refugee).SpeedUp(8f);
				}
			}
		}
	}

	private void Win ()
	{
		// Gems by remaining life out of 20: 18 or more gives 3, 10 to 17 gives 2, and anything
		// lower gives 1; for example, 17 life gives 2.
		if (life >= 18)
		{
			gemAcquired = 3;
		}
		else if (life >= 10)
		{
			gemAcquired = 2;
		}
		else
		{
			gemAcquired = 1;
		}

		ShowVictory();
		CancelInvoke("PlayAmbience");
	}

	private void Lose ()
	{
		// The time scale is restored so the ad and window tweens run. BeginPause then freezes the
		// game behind whichever window opens.
		Time.timeScale = 1;
		bool adsAvailable = HZIncentivizedAd.IsAvailable();

		// A revive is offered only if it was not used or declined yet, the video ad cooldown has
		// expired, and an ad is ready.
		if (secondChanceAvailable && videoAdsEnabled && adsAvailable)
		{
			ShowWindowSecondChance();
		}
		else
		{
			ShowWindowSummary(false);
			Audio.FadeBgm(Bgm.FadeType.Out);
			Audio.PlayBgm("bgm lose");
			Audio.FadeBgm(Bgm.FadeType.In);
		}

		BeginPause();
		CancelInvoke("PlayAmbience");
	}

	private void ShowVictory ()
	{
		AddOverlay();
		victory = Object.Instantiate(Resources.Load("Prefabs/Victory")) as GameObject;
		// The victory animation shows the gem count; its onComplete opens the summary for a
		// cleared stage.
		victory.GetComponent<Victory>().Show(gemAcquired, Stage.IsFinal());
		victory.GetComponent<Victory>().onComplete += OnVictoryComplete;
		Audio.FadeBgm(Bgm.FadeType.Out);
		Audio.PlayBgm("bgm win");
		Audio.FadeBgm(Bgm.FadeType.In);
	}

	private void OnVictoryComplete ()
	{
		victory.GetComponent<Victory>().onComplete -= OnVictoryComplete;
		ShowWindowSummary(true);
	}
	
	private void ShowWindowSummary (bool cleared)
	{
		// Starts at 1, so the hero with id 0 keeps its assignment. Every other assigned hero is
		// unassigned and put on cooldown after each battle, won or lost.
		for (int i = 1; i < Hero.TotalHeroes; i++)
		{
			Hero.Id id = (Hero.Id)i;
			
			if (HeroStatus.IsAssigned(id))
			{
				HeroStatus.Remove(id);
				HeroStatus.ActivateCooldown(id);
			}
		}

		bool adsAvailable = HZIncentivizedAd.IsAvailable();
		// A failed stage pays only the gold gathered during the battle.
		int gold = cleared ? Stage.GetCurrentReward() : 0;
		totalGold = gold + droppedGold;
		AddOverlay();
		windowSummary = Object.Instantiate(Resources.Load("Prefabs/Window Summary")) as GameObject;
		windowSummary.GetComponent<WindowTween>().Show(false);
		windowSummary.transform.SetParent(canvas, false);
		windowSummary.transform.FindChild("Button Ok").GetComponent<Button>().onClick.AddListener(OnClickCloseSummary);

		Transform content = windowSummary.transform.FindChild("Content");
		Transform contentSurvival = windowSummary.transform.FindChild("Content Survival");
		Transform buttonExtraGold = windowSummary.transform.FindChild("Button Extra Gold");
		Transform buttonExtraGoldDisabled = windowSummary.transform.FindChild("Button Extra Gold Disabled");
		Transform tutorial = windowSummary.transform.FindChild("Tutorial");

		if (!Stage.IsSurvival())
		{
			content.gameObject.SetActive(true);
			contentSurvival.gameObject.SetActive(false);
			content.Find("Status/Cleared").gameObject.SetActive(cleared);
			content.Find("Status/Failed").gameObject.SetActive(!cleared);
			content.Find("Reward/Text").GetComponent<Text>().text = GlobalServices.ToCurrencyFormat(gold);
			content.Find("Drop Bonus/Text").GetComponent<Text>().text = GlobalServices.ToCurrencyFormat(droppedGold);
			content.Find("Total/Text").GetComponent<Text>().text = GlobalServices.ToCurrencyFormat(totalGold);

			// The extra-gold ad is offered only on a cleared stage with an ad ready. Otherwise a
			// disabled copy shows the same percentage.
			if (adsAvailable && cleared)
			{
				buttonExtraGold.gameObject.SetActive(true);
				buttonExtraGoldDisabled.gameObject.SetActive(false);
				tutorial.gameObject.SetActive(true);
				buttonExtraGold.FindChild("Text").GetComponent<Text>().text = "+" + Data.GetExtraGoldPercentage() + "%";
				buttonExtraGold.GetComponent<Button>().onClick.AddListener(OnClickExtraGold);
				buttonExtraGold.GetComponent<Button>().interactable = adsAvailable;
			}
			else
			{
				buttonExtraGold.gameObject.SetActive(false);
				buttonExtraGoldDisabled.gameObject.SetActive(true);
				tutorial.gameObject.SetActive(false);
				buttonExtraGoldDisabled.FindChild("Text").GetComponent<Text>().text = "+" + Data.GetExtraGoldPercentage() + "%";
			}
		}
		else
		{
			// Survival records the reached wave and shows wave stats instead of gold.
			Stage.SubmitSurvivalWave();
			content.gameObject.SetActive(false);
			contentSurvival.gameObject.SetActive(true);
			contentSurvival.Find("Current Wave/Text").GetComponent<Text>().text = Stage.GetCurrentWave().ToString();
			contentSurvival.Find("Longest Wave/Text").GetComponent<Text>().text = Stage.GetSurvivalLongestWave().ToString();
			buttonExtraGold.gameObject.SetActive(false);
			buttonExtraGoldDisabled.gameObject.SetActive(false);
			tutorial.gameObject.SetActive(false);
		}

		if (cleared)
		{
			// Clear stores the gem result. It runs before the save below.
			Stage.Clear(gemAcquired);
		}

		// An interstitial plays at most once per configured number of minutes, tracked by the
		// static time.
		if (interstitialAdsEnabled && HZInterstitialAd.IsAvailable())
		{
			HZInterstitialAd.Show();
			interstitialAdsEnabled = false;
			interstitialAdsTime = Time.time + (float)TelnotixDataLoader.config.GetNumber("interstitial_ads_frequency_minutes") * 60;
			Invoke("EnableInterstitialAds", interstitialAdsTime - Time.time);
		}

		// Reports stages cleared and the current gold and gems to analytics, then saves. Gold from
		// this battle is added only when the summary is closed.
		string methodName = "current_status";
		Dictionary<string, string> arguments = new Dictionary<string, string>() {
			{"stage_cleared", Stage.GetClearedCount().ToString()},
			{"gold", Data.GetGold().ToString()},
			{"gem", Data.GetGem().ToString()},
		};
		Omniata.Instance.TrackOm(methodName, arguments);
		Data.Save();
	}
	
	private void OnClickCloseSummary ()
	{
		// Battle gold is paid only on closing, and only outside survival.
		if (!Stage.IsSurvival())
		{
			Data.AddGold(totalGold);
			Data.Save();
		}
		
		// The buttons are disabled so a second press during the transition cannot add the gold
		// again.
		windowSummary.transform.FindChild("Button Ok").GetComponent<Button>().enabled = false;
		windowSummary.transform.FindChild("Button Extra Gold").GetComponent<Button>().enabled = false;
		Quit();
		Audio.PlaySfx("sfx click");
	}

	private void OnClickExtraGold ()
	{
		if (HZIncentivizedAd.IsAvailable())
		{
			// The listener is replaced on every display. Only a completed ad adds the bonus; a
			// hidden or failed ad just resumes audio.
			HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
				if (adState.Equals("incentivized_result_complete"))
				{
					Audio.Unpause();
					int baseGold = totalGold;
					// The bonus is based on the current total: 300 gold at 50 percent becomes 300
					// + (int)(0.5 × 300) = 450, and the counter animates from 300 to 450.
					totalGold += (int)(Data.GetExtraGoldPercentage() / 100f * totalGold);
					windowSummary.transform.FindChild("Button Extra Gold").gameObject.SetActive(false);
					windowSummary.transform.FindChild("Tutorial").gameObject.SetActive(false);
					windowSummary.transform.Find("Content/Total/Text Title").GetComponent<Text>().text = "TOTAL" + " (+" + Data.GetExtraGoldPercentage() + "%)";
					windowSummary.transform.Find("Content/Total/Text").GetComponent<NumberAnimator>().StartAnimate(baseGold, totalGold, 1);
				}
				else if (adState.Equals("hide") || adState.Equals("failed"))
				{
					Audio.Unpause();
				}
			};

			HZIncentivizedAd.SetDisplayListener(listener);
			HZIncentivizedAd.Show();
			// The next ad is fetched right after this one is shown, so a later request may find it
			// ready.
			HZIncentivizedAd.Fetch();
			Audio.Pause();
		}

		Audio.PlaySfx("sfx click");
	}

	private void ShowMessageBox (string message, System.Action buttonYesHandler = null, System.Action buttonNoHandler = null)
	{
		messageBox = Object.Instantiate(Resources.Load("Prefabs/Message Box")) as GameObject;
		messageBox.transform.SetParent(canvas, false);
		messageBox.GetComponent<WindowTween>().Show(true);
		messageBox.GetComponent<MessageBox>().Show(message);
		// CloseMessageBox is added first, so either button closes the box before the caller's
		// handler runs; multicast delegates run in subscription order.
		messageBox.GetComponent<MessageBox>().onClickYes += CloseMessageBox;
		messageBox.GetComponent<MessageBox>().onClickNo += CloseMessageBox;

		if (buttonYesHandler != null)
		{
			messageBox.GetComponent<MessageBox>().onClickYes += buttonYesHandler;
		}

		if (buttonNoHandler != null)
		{
			messageBox.GetComponent<MessageBox>().onClickNo += buttonNoHandler;
		}
	}

	private void CloseMessageBox ()
	{
		// Only its own handlers are removed, because the box object is destroyed right after.
		messageBox.GetComponent<MessageBox>().onClickYes -= CloseMessageBox;
		messageBox.GetComponent<MessageBox>().onClickNo -= CloseMessageBox;
		Destroy(messageBox);
	}

	private void BeginPause ()
	{
		// Game logic stops at once through paused; the time scale and animations stop 0.12 s later
		// in Pause.
		paused = true;
		Invoke("Pause", 0.12f);
	}
	
	private void Pause ()
	{
		// Besides zeroing the time scale, every LWF animation in the scene is paused individually.
		Time.timeScale = 0;
		LWFObject[] lwfList = FindObjectsOfType<LWFObject>();

		foreach (LWFObject lwf in lwfList)
		{
			lwf.Pause();
		}
	}

	private void Resume ()
	{
		// Undoes both halves of BeginPause: the paused flag and the time scale with the LWF
		// animations.
		paused = false;
		Time.timeScale = 1;
		LWFObject[] lwfList = FindObjectsOfType<LWFObject>();

		foreach (LWFObject lwf in lwfList)
		{
			lwf.Resume();
		}
	}

	private void ShowWindowPause ()
	{
		// The pause window pauses the game itself; Resume and CloseWindowPause undo it.
		AddOverlay();
		windowPause = (Object.Instantiate(Resources.Load("Prefabs/Window Pause")) as GameObject);
		windowPause.transform.SetParent(canvas, false);
		windowPause.GetComponent<WindowTween>().Show(false);
		windowPause.transform.FindChild("Button Resume").GetComponent<Button>().onClick.AddListener(OnClickResume);
		windowPause.transform.FindChild("Button Quit").GetComponent<Button>().onClick.AddListener(OnClickQuit);
		BeginPause();
	}
	
	private void CloseWindowPause ()
	{
		windowPause.transform.FindChild("Button Resume").GetComponent<Button>().onClick.RemoveListener(OnClickResume);
		windowPause.transform.FindChild("Button Quit").GetComponent<Button>().onClick.RemoveListener(OnClickQuit);
		windowPause.GetComponent<WindowTween>().Hide(false, true);
		RemoveOverlay();
	}

	private void OnClickPause ()
	{
		ShowWindowPause();
		Audio.PlaySfx("sfx click");
	}

	private void OnClickResume ()
	{
		Resume();
		CloseWindowPause();
		Audio.PlaySfx("sfx click");
	}

	private void OnClickQuit ()
	{
		// Quitting asks for confirmation, and only the yes button leads on to ConfirmQuit.
		ShowMessageBox("All progress during this stage will be lost.\nAre you giving up?", ConfirmQuit);
		Audio.PlaySfx("sfx click");
	}

	private void ConfirmQuit ()
	{
		// With the revive ruled out, the Lose call below goes straight to the summary as a failed
		// stage.
		secondChanceAvailable = false;
		Time.timeScale = 1;
		CloseWindowPause();
		Lose();
	}

	private void ShowWindowNewAbility (Ability.Id id)
	{
		// Remembered so CheckTutorialAbility can point at this ability's button once the battle
		// starts.
		introducedAbility = id;
		AddOverlay();
		windowIntro = (Object.Instantiate(Resources.Load("Prefabs/Window New Ability")) as GameObject);
		windowIntro.transform.SetParent(canvas, false);
		windowIntro.GetComponent<WindowTween>().Show(false);
		windowIntro.transform.Find("Content/Image").GetComponent<MultiImage>().index = (int)id;
		windowIntro.transform.Find("Content/Text Name").GetComponent<Text>().text = Ability.GetName(id).ToUpper();
		windowIntro.transform.Find("Content/Text Description").GetComponent<Text>().text = Ability.GetDescription(id);
		windowIntro.transform.Find("Content/Text Cooldown").GetComponent<Text>().text = Ability.GetCooldown(id) + " sec";
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.AddListener(CloseWindowNewAbility);
		BeginPause();
		Audio.PlaySfx("sfx window page");
	}
	
	private void CloseWindowNewAbility ()
	{
		Resume();
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.RemoveListener(CloseWindowNewAbility);
		windowIntro.GetComponent<WindowTween>().Hide(false, true);
		RemoveOverlay();
		Audio.PlaySfx("sfx click");
	}

	private void ShowWindowNewRefugee (Refugee.Id id)
	{
		// Only one intro window at a time; a refugee introduced while another window is open is
		// still marked as introduced by AddRefugee.
		if (windowIntro != null)
		{
			return;
		}
		
		AddOverlay();
		windowIntro = (Object.Instantiate(Resources.Load("Prefabs/Window New Refugee")) as GameObject);
		windowIntro.transform.SetParent(canvas, false);
		windowIntro.GetComponent<WindowTween>().Show(false);
		windowIntro.transform.Find("Content/Image").GetComponent<MultiImage>().index = (int)id;
		windowIntro.transform.Find("Content/Text Name").GetComponent<Text>().text = RefugeeStatus.GetName(id).ToUpper();
		windowIntro.transform.Find("Content/Text Description").GetComponent<Text>().text = RefugeeStatus.GetDescription(id);
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.AddListener(CloseWindowNewRefugee);
		BeginPause();
		Audio.PlaySfx("sfx window page");
	}

	private void CloseWindowNewRefugee ()
	{
		Resume();
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.RemoveListener(CloseWindowNewRefugee);
		windowIntro.GetComponent<WindowTween>().Hide(false, true);
		RemoveOverlay();
		Audio.PlaySfx("sfx click");
	}

	private void ShowWindowNewEnemy (Enemy.Id id)
	{
		// Same single-window rule as refugees; the background image switches between flying and
		// ground variants.
		if (windowIntro != null)
		{
			return;
		}
		
		AddOverlay();
		windowIntro = (Object.Instantiate(Resources.Load("Prefabs/Window New Enemy")) as GameObject);
		windowIntro.transform.SetParent(canvas, false);
		windowIntro.GetComponent<WindowTween>().Show(false);
		windowIntro.transform.Find("Content/Picture/Background").GetComponent<MultiImage>().index = EnemyStatus.IsFlying(id) ? 1 : 0;
		windowIntro.transform.Find("Content/Picture/Image").GetComponent<MultiImage>().index = (int)id;
		windowIntro.transform.Find("Content/Text Name").GetComponent<Text>().text = EnemyStatus.GetName(id).ToUpper();
		windowIntro.transform.Find("Content/Text Description").GetComponent<Text>().text = EnemyStatus.GetDescription(id);
		windowIntro.transform.Find("Content/Text Info").GetComponent<Text>().text = EnemyStatus.GetInfo(id);
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.AddListener(CloseWindowNewEnemy);
		BeginPause();
		Audio.PlaySfx("sfx window page");
	}
	
	private void CloseWindowNewEnemy ()
	{
		Resume();
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.RemoveListener(CloseWindowNewEnemy);
		windowIntro.GetComponent<WindowTween>().Hide(false, true);
		RemoveOverlay();
		Audio.PlaySfx("sfx click");
	}

	private void ShowWindowIntroduction ()
	{
		AddOverlay();
		windowIntro = (Object.Instantiate(Resources.Load("Prefabs/Window Introduction")) as GameObject);
		windowIntro.transform.SetParent(canvas, false);
		windowIntro.GetComponent<WindowTween>().Show(false);
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.AddListener(CloseWindowIntroduction);
		BeginPause();
		Audio.PlaySfx("sfx window page");
	}

	private void CloseWindowIntroduction ()
	{
		Resume();
		windowIntro.transform.FindChild("Button Ok").GetComponent<Button>().onClick.RemoveListener(CloseWindowIntroduction);
		windowIntro.GetComponent<WindowTween>().Hide(false, true);
		RemoveOverlay();
		Audio.PlaySfx("sfx click");
	}

	private void ShowWindowSecondChance ()
	{
		// No pause here: Lose keeps the game paused while this window is shown.
		AddOverlay();
		windowSecondChance = (Object.Instantiate(Resources.Load("Prefabs/Window Second Chance")) as GameObject);
		windowSecondChance.transform.SetParent(canvas, false);
		windowSecondChance.GetComponent<WindowTween>().Show(false);
		windowSecondChance.transform.FindChild("Button Yes").GetComponent<Button>().onClick.AddListener(ActivateSecondChance);
		windowSecondChance.transform.FindChild("Button Close").GetComponent<Button>().onClick.AddListener(IgnoreSecondChance);
	}
	
	private void CloseWindowSecondChance ()
	{
		windowSecondChance.transform.FindChild("Button Yes").GetComponent<Button>().onClick.RemoveListener(ActivateSecondChance);
		windowSecondChance.transform.FindChild("Button Close").GetComponent<Button>().onClick.RemoveListener(IgnoreSecondChance);
		windowSecondChance.GetComponent<WindowTween>().Hide(false, true);
		RemoveOverlay();
		Audio.PlaySfx("sfx click");
	}

	private void ActivateSecondChance ()
	{
		if (HZIncentivizedAd.IsAvailable())
		{
			// Only a completed ad revives. It resumes play, sets life to the configured value and
			// starts the video ad cooldown; a hidden or failed ad just resumes audio and leaves
			// the window open.
			HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
				if (adState.Equals("incentivized_result_complete"))
				{
					Audio.Unpause();
					Resume();
					CloseWindowSecondChance();
					secondChanceAvailable = false;
					life = (int)TelnotixDataLoader.config.GetNumber("second_chance_hp");
					DisplayLife();
					videoAdsEnabled = false;
					videoAdsTime = Time.time + (float)TelnotixDataLoader.config.GetNumber("video_ads_frequency_minutes") * 60;
					Invoke("EnableVideoAds", videoAdsTime - Time.time);
				}
				else if (adState.Equals("hide") || adState.Equals("failed"))
				{
					Audio.Unpause();
				}
			};

			HZIncentivizedAd.SetDisplayListener(listener);
			HZIncentivizedAd.Show();
			HZIncentivizedAd.Fetch();
			Audio.Pause();
		}

		Audio.PlaySfx("sfx click");
	}

	private static void EnableVideoAds ()
	{
		videoAdsEnabled = true;
	}

	private static void EnableInterstitialAds ()
	{
		interstitialAdsEnabled = true;
	}

	private void IgnoreSecondChance ()
	{
		// Calling Lose again with the revive ruled out opens the failed summary.
		secondChanceAvailable = false;
		Lose();
	}

	private void CompleteTutorialShoot ()
	{
		// Reached by a target lock or by the 20 s timer. Cancelling the timer stops a second run,
		// and because Unity reports destroyed objects as null, OnPointerDown will not call this
		// again.
		tutorialShoot.GetComponent<TutorialTween>().Hide();
		Destroy(iconFinger);
		CancelInvoke("CompleteTutorialShoot");
	}

	private void CheckTutorialAbility ()
	{
		// Shows a pointer above the introduced ability's button for 8 s, then HideTutorialAbility
		// unlocks the ability.
		if (!Ability.IsUnlocked(introducedAbility) && Stage.IsUnlocked(Ability.GetUnlockingStage(introducedAbility)))
		{
			tutorialAbility.transform.position = abilityList[(int)introducedAbility].transform.position + new Vector3(0, 1.5f);
			tutorialAbility.GetComponent<TutorialTween>().Show(0, -1);
			Invoke("HideTutorialAbility", 8.0f);
		}
	}

	private void HideTutorialAbility ()
	{
		tutorialAbility.GetComponent<TutorialTween>().Hide();
		Ability.Unlock(introducedAbility);
	}
	
	private void AddTransition (System.Action callback)
	{
		GameObject transition = Object.Instantiate(Resources.Load("Prefabs/Transition")) as GameObject;
		// Scene loads are deferred to the transition's onTrigger callback.
		transition.GetComponent<Transition>().onTrigger += callback;
		Audio.PlaySfx("sfx transition", true);
	}

	private void LoadMenu ()
	{
		// The time scale is global and carries into the next scene, and Pause may have left it at
		// zero.
		Time.timeScale = 1.0f;
		Audio.FadeBgm(Bgm.FadeType.Out);
		SceneManager.LoadScene("Menu");
	}

	private void LoadGame ()
	{
		Time.timeScale = 1.0f;
		Audio.FadeBgm(Bgm.FadeType.Out);
		SceneManager.LoadScene("Game");
	}

	private void AddOverlay ()
	{
		// A single shared overlay: adding while one exists reuses it, and RemoveOverlay destroys
		// it.
		if (overlay == null)
		{
			overlay = Object.Instantiate(prefabs.overlay);
			overlay.transform.SetParent(canvas, false);
		}
	}

	private void RemoveOverlay ()
	{
		Object.Destroy(overlay);
		overlay = null;
	}

	private void OnUnlockAchievement (int id)
	{
		// Only one achievement toast at a time. A newer unlock hides the current toast at once and
		// cancels its 4 s close.
		if (windowAchievementUnlock != null)
		{
			CancelInvoke("CloseWindowAchievementUnlock");
			CloseWindowAchievementUnlock();
		}

		windowAchievementUnlock = (Object.Instantiate(Resources.Load("Prefabs/Window Achievement Unlock")) as GameObject);
		windowAchievementUnlock.transform.SetParent(canvas, false);
		windowAchievementUnlock.transform.FindChild("Icon").GetComponent<MultiImage>().index = id;
		windowAchievementUnlock.transform.FindChild("Text Title").GetComponent<Text>().text = Achievement.GetTitle(id);
		windowAchievementUnlock.transform.FindChild("Text Reward").GetComponent<Text>().text = Achievement.GetReward(id).ToString();
		windowAchievementUnlock.GetComponent<WindowTween>().Show(false);
		Invoke("CloseWindowAchievementUnlock", 4.0f);
		Audio.PlaySfx("sfx achievement");
	}

	private void CloseWindowAchievementUnlock ()
	{
		windowAchievementUnlock.GetComponent<WindowTween>().Hide(false, true);
	}
	
	private void PlayAmbience ()
	{
		Audio.PlaySfx("sfx growl " + Random.GetInteger(1, 3));
		// Reschedules itself at a random 3 to 10 s gap until Win or Lose cancels it.
		Invoke("PlayAmbience", Random.GetFloat(3.0f, 10.0f));
	}

	private void InitializeOpeningDialog ()
	{
		// Each dialog start shows its first line, and the overlay then advances a line per tap
		// through ProceedDialog.
		Dialog.Start(Dialog.Type.Opening);
		ShowDialogBox(Dialog.GetCharId(), Dialog.GetText());
		AddDialogOverlay();
	}

	private void InitializeOpeningBossDialog (int scene)
	{
		Dialog.Start(Dialog.Type.OpeningBoss, scene);
		ShowDialogBox(Dialog.GetCharId(), Dialog.GetText());
		AddDialogOverlay();
	}

	private void InitializeClosingBossDialog (int scene)
	{
		Dialog.Start(Dialog.Type.ClosingBoss, scene);
		ShowDialogBox(Dialog.GetCharId(), Dialog.GetText());
		AddDialogOverlay();
	}

	private void DestroyDialog ()
	{
		CloseDialogBox();
		RemoveDialogOverlay();
	}

	private void AddDialogOverlay ()
	{
		dialogOverlay = Object.Instantiate(Resources.Load("Prefabs/Dialog Overlay")) as GameObject;
		dialogOverlay.transform.SetParent(canvas, false);
		dialogOverlay.GetComponent<Button>().onClick.AddListener(ProceedDialog);
	}
	
	private void RemoveDialogOverlay ()
	{
		dialogOverlay.GetComponent<Button>().onClick.RemoveListener(ProceedDialog);
		Object.Destroy(dialogOverlay);
	}

	private void ProceedDialog ()
	{
		Dialog.ProceedLine();

		// Lines spoken by a sniper or rocketeer that is not on the field are skipped by recursing
		// to the next line.
		if (!Dialog.IsComplete())
		{
			if (Dialog.GetCharId() == Dialog.CharId.Sniper && sniper == null)
			{
				ProceedDialog();
			}
			else if (Dialog.GetCharId() == Dialog.CharId.Rocketeer && rocketeer == null)
			{
				ProceedDialog();
			}
			else
			{
				ShowDialogBox(Dialog.GetCharId(), Dialog.GetText());
			}
		}
		else
		{
			DestroyDialog();
			string methodName = string.Empty;

			// When the dialog ends, the next step is chosen by dialog type and called by name
			// after 0.5 s: the battle, or the next opening or closing cinematic scene.
			if (Dialog.GetDialogType() == Dialog.Type.Opening)
			{
				methodName = "StartBattle";
			}
			else if (Dialog.GetDialogType() == Dialog.Type.OpeningBoss)
			{
				methodName = "ProceedFinalStageOpening";
			}
			else
			{
				methodName = "ProceedFinalStageClosing";
			}

			Invoke(methodName, 0.5f);
		}
	}

	private void ShowDialogBox (Dialog.CharId charId, string text)
	{
		// Any previous box is hidden first, so only the latest line is on screen.
		if (dialogBox != null)
		{
			CloseDialogBox();
		}

		dialogBox = Object.Instantiate(prefabs.dialogBox);
		dialogBox.transform.SetParent(canvas, false);
		dialogBox.transform.localScale = new Vector3(4, 4, 1);
		dialogBox.transform.FindChild("Image").GetComponent<MultiImage>().index = (int)charId;
		dialogBox.transform.FindChild("Text").GetComponent<Text>().text = text;
		dialogBox.GetComponent<WindowTween>().Show(false);
		
		// Hero lines appear near the heroes at the upper left, and all other speakers at the
		// right.
		if (charId == Dialog.CharId.Gunner || charId == Dialog.CharId.Sniper || charId == Dialog.CharId.Rocketeer)
		{
			dialogBox.transform.position = new Vector2(-MainCamera.GetHalfWidth() + 7.3f, 3.5f);
		}
		else
		{
			dialogBox.transform.position = new Vector2(MainCamera.GetHalfWidth() - 3.5f, 0.3f);
		}
	}
	
	private void CloseDialogBox ()
	{
		dialogBox.GetComponent<WindowTween>().Hide(false, true);
	}

	private void AddCinematicOverlay ()
	{
		cinematicOverlay = Object.Instantiate(Resources.Load("Prefabs/Cinematic Overlay")) as GameObject;
		cinematicOverlay.transform.SetParent(canvas, false);
	}

	private void RemoveCinematicOverlay ()
	{
		Object.Destroy(cinematicOverlay);
	}

	private void ShowFinalStageOpening (int scene)
	{
		// Opening steps run 0 to 9. Each step is advanced by ProceedFinalStageOpening, which is
		// called from the walk tween, dialog completion, trigger timers or the miniboss complete
		// event.
		cinematicScene = scene;
		
		switch (scene)
		{
		case 0:
			float y = -2.5f;
			miniboss = (Object.Instantiate(Resources.Load("Prefabs/Miniboss")) as GameObject);
			miniboss.transform.position = new Vector2(spawnPoint, y);
			lwfMiniboss = miniboss.transform.FindChild("LWF").GetComponent<LWFObject>();
			// Sorting order comes from y, so lower sprites draw in front: y −2.5 gives 250.
			lwfMiniboss.sortingOrder = (int)(y * -100);
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "move", false);
			lwfMiniboss.AddEventHandler("trigger", OnMinibossTrigger);
			lwfMiniboss.AddEventHandler("complete", OnMinibossComplete);
			// The miniboss walks 4.2 units left in 6 s, and the tween then calls
			// ProceedFinalStageOpening by name on this object.
			Tween.MoveBy(miniboss, new Hashtable {
				{"x", -4.2f},
				{"time", 6.0f},
				{"easetype", Tween.EaseType.linear},
				{"oncomplete", "ProceedFinalStageOpening"},
				{"oncompletetarget", gameObject}
			});
			break;
		case 1:
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "idle", false);
			InitializeOpeningBossDialog(0);
			break;
		case 2:
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "takeout1", false);
			InitializeOpeningBossDialog(1);
			break;
		case 3:
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "stab1", false);
			Invoke("PlaySfxBossStab1", 0.5f);
			break;
		case 4:
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "idle", false);
			InitializeOpeningBossDialog(2);
			break;
		case 5:
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "takeout2", false);
			InitializeOpeningBossDialog(3);
			break;
		case 6:
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "stab2", false);
			Invoke("PlaySfxBossStab2", 0.5f);
			Audio.StopBgm();
			Audio.PlayBgm("bgm pre boss 2", true);
			break;
		case 7:
			// This stops the thunder sound that the scene 6 trigger started repeating every 2.1 s.
			CancelInvoke("PlaySfxBossThunderWrap");
			lwfMiniboss.GotoAndPlayMovie("_root.mc", "transform", false);
			AddEffectTransform();
			Audio.PlaySfx("sfx boss thunder strike");
			Audio.StopBgm();
			Audio.PlayBgm("bgm boss", true);
			break;
		case 8:
			// Roar is set on the boss created by the scene 7 trigger; the last opening dialog
			// follows 3.5 s later.
			boss.action = Boss.Action.Roar;
			Invoke("InitializeLastOpeningBossDialog", 3.5f);
			break;
		case 9:
			hud.transform.Find("Top/Boss Status").gameObject.SetActive(true);
			hud.transform.Find("Top/Boss Status/Text Name").GetComponent<Text>().text = boss.GetName();
			// Fills the boss hp bar from 0 to 1 over one second through TweenBossHpBar before the
			// fight starts.
			Tween.ValueTo(gameObject, new Hashtable{
				{"from", 0.0f},
				{"to", 1.0f},
				{"onupdate", "TweenBossHpBar"},
				{"time", 1.0f},
			});
			StartBattle();
			break;
		}
	}

	private void OnMinibossTrigger (LWF.Movie movie, LWF.Button button)
	{
		// The same trigger event means something different in each scene: a timed silence exchange
		// in scene 3, dialog and thunder in scene 6, and the boss itself in scene 7.
		switch (cinematicScene)
		{
		case 3:
			Invoke("ShowHeroSilence", 1.0f);
			Invoke("ShowBossSilence", 3.0f);
			Invoke("ShowHeroSweat", 5.0f);
			Invoke("ProceedFinalStageOpening", 7.0f);
			break;
		case 6:
			InitializeOpeningBossDialog(4);
			ShowHeroSurprise();
			InvokeRepeating("PlaySfxBossThunderWrap", 0, 2.1f);
			break;
		case 7:
			AddBoss();
			break;
		}
	}

	private void OnMinibossComplete (LWF.Movie movie, LWF.Button button)
	{
		// Handlers are removed before the miniboss is destroyed, and the cinematic then moves to
		// its next scene.
		lwfMiniboss.RemoveEventHandler("trigger", 0);
		lwfMiniboss.RemoveEventHandler("complete", 0);
		Object.Destroy(miniboss);
		ProceedFinalStageOpening();
	}

	private void ProceedFinalStageOpening ()
	{
		ShowFinalStageOpening(cinematicScene + 1);
	}

	private void InitializeLastOpeningBossDialog ()
	{
		InitializeOpeningBossDialog(5);
	}

	private void ShowFinalStageClosing (int scene)
	{
		// Closing steps run 0 to 6, ending in ShowVictory. Scene 1 walks the squads in and scene 5
		// fires rockets at them.
		cinematicScene = scene;
		
		switch (scene)
		{
		case 0:
			InitializeClosingBossDialog(0);
			break;
		case 1:
			squad1 = Object.Instantiate(Resources.Load("Prefabs/Squad 1")) as GameObject;
			squad2 = Object.Instantiate(Resources.Load("Prefabs/Squad 2")) as GameObject;
			squad3 = Object.Instantiate(Resources.Load("Prefabs/Squad 3")) as GameObject;
			squad1.transform.position = new Vector2(spawnPoint, -2.5f);
			squad2.transform.position = new Vector2(spawnPoint + 1.5f, -1.7f);
			squad3.transform.position = new Vector2(spawnPoint + 1.5f, -3.3f);
			squad1.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "move", false);
			squad2.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "move", false);
			squad3.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "move", false);
			// Each squad walks 5 units left in 6 s, and the scene advances when the walk ends.
			Tween.MoveBy(squad1, new Hashtable {
				{"x", -5f},
				{"time", 6.0f},
				{"easetype", Tween.EaseType.linear},
			});
			Tween.MoveBy(squad2, new Hashtable {
				{"x", -5f},
				{"time", 6.0f},
				{"easetype", Tween.EaseType.linear},
			});
			Tween.MoveBy(squad3, new Hashtable {
				{"x", -5f},
				{"time", 6.0f},
				{"easetype", Tween.EaseType.linear},
			});
			Invoke("ProceedFinalStageClosing", 6.0f);
			break;
		case 2:
			InitializeClosingBossDialog(1);
			squad1.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "idle", false);
			squad2.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "idle", false);
			squad3.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "idle", false);
			break;
		case 3:
			ShowHeroSilence();
			Invoke("ProceedFinalStageClosing", 2.0f);
			break;
		case 4:
			InitializeClosingBossDialog(2);
			break;
		case 5:
			// Three rockets fire at 0.5, 1.5 and 2.5 s, while the squads turn to flee at 1.5 s.
			Invoke("ShootSquad1", 0.5f);
			Invoke("ShootSquad2", 1.5f);
			Invoke("ShootSquad3", 2.5f);
			Invoke("SquadsRun", 1.5f);
			break;
		case 6:
			ShowVictory();
			break;
		}
	}

	private void ProceedFinalStageClosing ()
	{
		ShowFinalStageClosing(cinematicScene + 1);
	}

	private void StartFinalStageClosing ()
	{
		ShowFinalStageClosing(0);
	}

	private void AddHeroes ()
	{
		// The boss status panel goes away, and any hero not brought into the battle is created so
		// the closing scenes have all three.
		Destroy(hud.transform.Find("Top/Boss Status").gameObject);

		if (sniper == null)
		{
			sniper = Object.Instantiate(prefabs.sniper).GetComponent<Hero>();
			sniper.transform.position = new Vector2(-MainCamera.GetHalfWidth() + 1.5f, 1.75f);
			sniper.Initialize();
			heroList[(int)Hero.Id.Sniper] = sniper;
		}

		if (rocketeer == null)
		{
			rocketeer = Object.Instantiate(prefabs.rocketeer).GetComponent<Hero>();
			rocketeer.transform.position = new Vector2(-MainCamera.GetHalfWidth() + 1.3f, 0.5f);
			rocketeer.Initialize();
			heroList[(int)Hero.Id.Rocketeer] = rocketeer;
		}
	}

	private void ShowHeroSilence ()
	{
		for (int i = 0; i < Hero.TotalHeroes; i++)
		{
			if (HeroStatus.IsAssigned((Hero.Id)i))
			{
				GameObject icon = Object.Instantiate(Resources.Load("Prefabs/Icon Silence Left")) as GameObject;
				// The icon is offset up and to the right of each assigned hero.
				icon.transform.position = heroList[i].transform.position + new Vector3(0.8f, 1.0f);
			}
		}
	}

	private void ShowBossSilence ()
	{
		GameObject icon = Object.Instantiate(Resources.Load("Prefabs/Icon Silence Right")) as GameObject;
		icon.transform.position = miniboss.transform.position + new Vector3(-0.8f, 1.0f);
	}

	private void ShowHeroSweat ()
	{
		GameObject icon = Object.Instantiate(Resources.Load("Prefabs/Icon Sweat")) as GameObject;
		icon.transform.position = gunner.transform.position + new Vector3(0.8f, 1.0f);
	}

	private void ShowHeroSurprise ()
	{
		for (int i = 0; i < Hero.TotalHeroes; i++)
		{
			if (HeroStatus.IsAssigned((Hero.Id)i))
			{
				GameObject icon = Object.Instantiate(Resources.Load("Prefabs/Icon Surprise")) as GameObject;
				icon.transform.position = heroList[i].transform.position + new Vector3(0.8f, 1.0f);
			}
		}
	}

	private void ShootSquad1 ()
	{
		rocketeer.state = Hero.State.Shoot;
		// Uses the position overload of Rocket.Initialize, aiming at the squad's spot with no
		// ITarget. The rocket is still tracked in rocketList, so FixedUpdate moves and removes it.
		Rocket rocket = Object.Instantiate(prefabs.rocket).GetComponent<Rocket>();
		rocket.transform.position = rocketeer.shootingPoint;
		rocket.Initialize(squad1.transform.position, Random.GetFloat(0.1f, 0.4f), 0.1f);
		rocketList.Add(rocket);
		Audio.PlaySfx("sfx hero shot 2");
	}

	private void ShootSquad2 ()
	{
		rocketeer.state = Hero.State.Shoot;
		Rocket rocket = Object.Instantiate(prefabs.rocket).GetComponent<Rocket>();
		rocket.transform.position = rocketeer.shootingPoint;
		rocket.Initialize(squad2.transform.position, Random.GetFloat(0.1f, 0.4f), 0.1f);
		rocketList.Add(rocket);
		Audio.PlaySfx("sfx hero shot 2");
	}

	private void ShootSquad3 ()
	{
		rocketeer.state = Hero.State.Shoot;
		Rocket rocket = Object.Instantiate(prefabs.rocket).GetComponent<Rocket>();
		rocket.transform.position = rocketeer.shootingPoint;
		rocket.Initialize(squad3.transform.position, Random.GetFloat(0.1f, 0.4f), 0.1f);
		rocketList.Add(rocket);
		Audio.PlaySfx("sfx hero shot 2");
	}

	private void SquadsRun ()
	{
		// A negative x scale flips the squads to face right before they run 5.5 units back out in
		// 4 s. The closing moves on 6 s after this.
		squad3.transform.localScale = squad2.transform.localScale = squad1.transform.localScale = new Vector3(-1, 1, 1);
		squad1.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "run", false);
		squad2.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "run", false);
		squad3.transform.FindChild("LWF").GetComponent<LWFObject>().GotoAndPlayMovie("_root.mc", "run", false);

		Tween.MoveBy(squad1, new Hashtable {
			{"x", 5.5f},
			{"time", 4.0f},
			{"easetype", Tween.EaseType.linear},
		});
		Tween.MoveBy(squad2, new Hashtable {
			{"x", 5.5f},
			{"time", 4.0f},
			{"easetype", Tween.EaseType.linear},
		});
		Tween.MoveBy(squad3, new Hashtable {
			{"x", 5.5f},
			{"time", 4.0f},
			{"easetype", Tween.EaseType.linear},
		});

		Invoke("ProceedFinalStageClosing", 6.0f);
	}

	private void AddEffectTransform ()
	{
		Object.Instantiate(Resources.Load("Prefabs/Effect Transform"));
	}

	private void TweenBossHpBar (float value)
	{
		// Called each tween update with the 0 to 1 value.
		hud.bossHpBar.fillAmount = value;
	}

	private void PlaySfxBossStab1 ()
	{
		Audio.PlaySfx("sfx boss stab 1");
	}

	private void PlaySfxBossStab2 ()
	{
		Audio.PlaySfx("sfx boss stab 2");
	}

	private void PlaySfxBossThunderWrap ()
	{
		Audio.PlaySfx("sfx boss thunder wrap");
	}

	private void PlaySfxBossExplode1 ()
	{
		Audio.PlaySfx("sfx boss explode 1");
	}

	private void PlaySfxBossExplode2 ()
	{
		// Ends the repeating explosion sound that OnBossDead started every 0.13 s.
		CancelInvoke("PlaySfxBossExplode1");
		Audio.PlaySfx("sfx boss explode 2");
	}
}
