/*
 * Holds the three abilities' data, read once from the XML/Ability resource, the player's unlock
 * flags, saved through PlayerPrefsX, and their values after the ability branches of UpgradeTree.
 * Each instance is a HUD button for one ability. LoadData must run before any getter, and New or
 * Load must run before IsUnlocked or before a button's Start, which reads the flags. A click only
 * raises onActivate when the ability is unlocked and off cooldown, and the cooldown begins only
 * when StartCooldown is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public class Ability : MonoBehaviour
{
	/// <summary>
	/// Each value is the index into every per-ability array below.
	/// </summary>
	public enum Id
	{
		Bomb,
		Stop,
		Missile
	}

	public const int TotalAbilities = 3;

	//Static
	static private string[] nameList;
	static private string[] descriptionList;
	static private int[] cooldownList;
	static private int[] unlockingStageList;
	static private int[] damageList;
	static private Vector2[] radiusList;
	static private float[] durationList;
	static private int[] chanceList;
	static private int[] countList;

	//Player
	static private bool[] isUnlockedList;

	static public void LoadData()
	{
		nameList = new string[TotalAbilities];
		descriptionList = new string[TotalAbilities];
		cooldownList = new int[TotalAbilities];
		unlockingStageList = new int[TotalAbilities];
		damageList = new int[TotalAbilities];
		radiusList = new Vector2[TotalAbilities];
		durationList = new float[TotalAbilities];
		chanceList = new int[TotalAbilities];
		countList = new int[TotalAbilities];

		var xmlAsset = (TextAsset)Resources.Load("XML/Ability");
		var xmlDocument = XDocument.Parse(xmlAsset.text);

		var xmlAbilityList = xmlDocument.Root.Elements("ability");

		// Reads the first TotalAbilities ability elements in document order, so the XML order must
		// follow Bomb, Stop, Missile; ElementAt throws if fewer are present.
		for(var index=0;index<TotalAbilities;index++)
		{
			var xmlAbility = xmlAbilityList.ElementAt(index);
			nameList[index] = xmlAbility.Element("name").Value.Trim();
			descriptionList[index] = xmlAbility.Element("description").Value.Trim();
			cooldownList[index] = int.Parse(xmlAbility.Element("cooldown").Value);
			unlockingStageList[index] = int.Parse(xmlAbility.Element("unlockingstage").Value);
			damageList[index] = int.Parse(xmlAbility.Element("damage").Value);
			// The radius is two numbers split on a comma, so "1.5,0.8" gives (1.5, 0.8); both
			// parse with the invariant culture, so the decimal mark is a point.
			var splittedRadius = xmlAbility.Element("radius").Value.Split(new char[] { ',' });
			radiusList[index] = new Vector2(float.Parse(splittedRadius[0], CultureInfo.InvariantCulture), float.Parse(splittedRadius[1], CultureInfo.InvariantCulture));
			durationList[index] = float.Parse(xmlAbility.Element("duration").Value, CultureInfo.InvariantCulture);
			chanceList[index] = int.Parse(xmlAbility.Element("chance").Value);
			countList[index] = int.Parse(xmlAbility.Element("count").Value);
		}
	}

	static public void New()
	{
		isUnlockedList = new bool[TotalAbilities];
	}

	static public void Load()
	{
		isUnlockedList = PlayerPrefsX.GetBoolArray("ability_is_unlocked");
	}

	static public void Save()
	{
		PlayerPrefsX.SetBoolArray("ability_is_unlocked", isUnlockedList);
	}

	static public string GetName(Id id)
	{
		return nameList[(int)id];
	}

	static public string GetDescription(Id id)
	{
		return descriptionList[(int)id];
	}

	static public int GetCooldown(Id id)
	{
		return cooldownList[(int)id];
	}

	static public int GetUnlockingStage(Id id)
	{
		return unlockingStageList[(int)id];
	}

	static public bool IsUnlocked(Id id)
	{
		return isUnlockedList[(int)id];
	}

	static public void Unlock(Id id)
	{
		isUnlockedList[(int)id] = true;
	}

	//Values raised by the ability branches of the upgrade tree:
	//levels 1 and 3 raise the main value by a percentage (level 3 replaces level 1),
	//levels 2 and 4 set the extra effect (level 4 replaces level 2).
	static private float GetMainBonus(UpgradeTree.Branch branch)
	{
		// Level 3 is checked first so that it wins over level 1; a value of 50 gives 0.5, a 50%
		// raise.
		if(UpgradeTree.IsUpgraded(branch, 3))
		{
			return UpgradeTree.GetValue(branch, 3) / 100f;
		}
		if(UpgradeTree.IsUpgraded(branch, 1))
		{
			return UpgradeTree.GetValue(branch, 1) / 100f;
		}
		return 0f;
	}

	static private float GetExtraValue(UpgradeTree.Branch branch)
	{
		// Unlike the main bonus, this is returned as the raw value, not divided by 100.
		if(UpgradeTree.IsUpgraded(branch, 4))
		{
			return UpgradeTree.GetValue(branch, 4);
		}
		if(UpgradeTree.IsUpgraded(branch, 2))
		{
			return UpgradeTree.GetValue(branch, 2);
		}
		return 0f;
	}

	//Bomb: damage raised by Ability1 levels 1/3, stun seconds added by levels 2/4
	static public int GetBombDamage()
	{
		// The product is truncated: a base damage of 45 with a 10% bonus gives 49.5, returned as
		// 49.
		return (int)(damageList[(int)Id.Bomb] * (1f + GetMainBonus(UpgradeTree.Branch.Ability1)));
	}

	static public Vector2 GetBombRadius()
	{
		return radiusList[(int)Id.Bomb];
	}

	static public float GetBombStunDuration()
	{
		// Adds to the base duration rather than scaling it: 2 s with a level 2 value of 1 gives 3
		// s.
		return durationList[(int)Id.Bomb] + GetExtraValue(UpgradeTree.Branch.Ability1);
	}

	//Stop: duration raised by Ability2 levels 1/3, death chance added by levels 2/4
	static public float GetStopDuration()
	{
		return durationList[(int)Id.Stop] * (1f + GetMainBonus(UpgradeTree.Branch.Ability2));
	}

	static public int GetStopDeathChance()
	{
		// The extra value is truncated to int before it is added to the base chance.
		return chanceList[(int)Id.Stop] + (int)GetExtraValue(UpgradeTree.Branch.Ability2);
	}

	//Missile: damage raised by Ability3 levels 1/3, missiles added by levels 2/4
	static public int GetMissileDamage()
	{
		return (int)(damageList[(int)Id.Missile] * (1f + GetMainBonus(UpgradeTree.Branch.Ability3)));
	}

	static public Vector2 GetMissileRadius()
	{
		return radiusList[(int)Id.Missile];
	}

	static public int GetMissileCount()
	{
		return countList[(int)Id.Missile] + (int)GetExtraValue(UpgradeTree.Branch.Ability3);
	}

	//HUD button
	[SerializeField]
	private Id id;

	/// <summary>
	/// A click does not start the cooldown itself, so a cooldown only runs after StartCooldown is
	/// called.
	/// </summary>
	public event Action<Id> onActivate;

	private Button button;
	private Image imageCooldown;
	private float cooldownLeft;

	private void Start()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(OnClick);
		// The button needs a direct child named Cooldown with an Image, whose fill shows the time
		// left.
		imageCooldown = transform.FindChild("Cooldown").GetComponent<Image>();
		cooldownLeft = 0f;
		Display();
	}

	private void OnDestroy()
	{
		// button stays null when Start never ran, so the listener is only removed if it was added.
		if(button != null)
		{
			button.onClick.RemoveListener(OnClick);
		}
	}

	private void Update()
	{
		if(cooldownLeft > 0f)
		{
			// Time.deltaTime is scaled, so the cooldown stops counting while the time scale is 0;
			// Max keeps it from going below zero.
			cooldownLeft = Math.Max(0f, cooldownLeft - Time.deltaTime);
		}
		Display();
	}

	private void OnClick()
	{
		// onActivate is checked for listeners because invoking an event with none would throw.
		if(IsUnlocked(id) && cooldownLeft <= 0f && onActivate != null)
		{
			onActivate(id);
		}
	}

	public void StartCooldown()
	{
		// The value from the XML counts down in the same seconds that Update subtracts.
		cooldownLeft = GetCooldown(id);
		Display();
	}

	public void RefreshCooldown()
	{
		cooldownLeft = 0f;
		Display();
	}

	private void Display()
	{
		// A locked ability shows a full fill and a disabled button; for an unlocked one, a
		// cooldown of 20 with 5 left gives a fill of 0.25.
		button.interactable = IsUnlocked(id) && cooldownLeft <= 0f;
		imageCooldown.fillAmount = IsUnlocked(id) ? cooldownLeft / GetCooldown(id) : 1f;
	}
}
