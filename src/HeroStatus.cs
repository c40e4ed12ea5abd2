/*
 * Holds static per-hero upgrade tables loaded from an XML resource, plus the player's progress:
 * unlocks, team assignment, upgrade levels, cooldown marks and a skip counter. LoadData fills
 * tables indexed by hero, status and level 0..MaxLevel. New or Load then creates the player
 * arrays, and Save writes them back under preference keys built from hero and status indices.
 * Lookups combine both sets of data: a status value is read at the hero's current level, and the
 * upgrade cost at that level plus one. Cooldown lengths and skip prices come from the remote
 * config.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public class HeroStatus
{
	
	public enum Status
	{
		Damage,
		FiringSpeed,
		ReloadSpeed,
		AmmoCapacity,
		Skill,
		SkillChance
	}
	
	/// <summary>
	/// This is one less than the enum's six members, because SkillChance has no XML entry or level
	/// of its own and rides on Skill.
	/// </summary>
	public const int TotalStatus = 5;
	public const int MaxLevel = 10;
	
	//Static
	static private string[] nameList;
	static private string[] descriptionList;
	
	//Upgradable
	static private string[,] statusTitleList;
	static private string[,] statusDescriptionList;
	
	static private float[,,] statusValueList;
	static private int[,,] statusCostList;
	
	//Unique
	static private int[] criticalChanceList;
	
	//Player
	static private bool[] isUnlockedList;
	static private bool[] isAssignedList;
	static private int[,] statusLevelList;
	
	static private DateTime[] cooldownTimeMarkList;
	static private int skipCount;
	
	static public void LoadData()
	{
		nameList = new string[Hero.TotalHeroes];
		descriptionList = new string[Hero.TotalHeroes];
		statusTitleList = new string[Hero.TotalHeroes, TotalStatus];
		statusDescriptionList = new string[Hero.TotalHeroes, TotalStatus];
		// The value table has one extra status slot for SkillChance, and MaxLevel+1 columns so
		// levels 0 through 10 can all be indexed.
		statusValueList = new float[Hero.TotalHeroes, TotalStatus+1, MaxLevel+1];
		statusCostList = new int[Hero.TotalHeroes, TotalStatus, MaxLevel+1];
		criticalChanceList = new int[Hero.TotalHeroes];
		
		var xmlAsset = (TextAsset)Resources.Load("XML/Hero");
		var xmlDocument = XDocument.Parse(xmlAsset.text);
		
		var xmlHeroList = xmlDocument.Root.Elements("hero");
		
		for(var index=0;index<Hero.TotalHeroes;index++)
		{
			var xmlHero = xmlHeroList.ElementAt(index);
			nameList[index] = xmlHero.Element("name").Value.Trim();
			descriptionList[index] = xmlHero.Element("description").Value.Trim();
			var xmlHeroStatusList = xmlHero.Element("statuslist").Elements("status");
			for(var stat=0;stat<TotalStatus;stat++)
			{
				var xmlHeroStatus = xmlHeroStatusList.ElementAt(stat);
				statusTitleList[index, stat] = xmlHeroStatus.Element("title").Value.Trim();
				statusDescriptionList[index, stat] = xmlHeroStatus.Element("description").Value.Trim();
				//Note: Value split by , means that some data can be used for multiple status
				var xmlHeroValueList = xmlHeroStatus.Element("valuelist").Elements("value");
				// Each status needs eleven value entries, one per level from 0 to 10, in order.
				for(var lvl=0;lvl<=MaxLevel;lvl++)
				{
					if(stat != (int)Status.Skill)
					{
						statusValueList[index, stat, lvl] = float.Parse(xmlHeroValueList.ElementAt(lvl).Value, CultureInfo.InvariantCulture);
					}
					else
					{
						// Skill entries hold two comma-separated numbers. For example, "1.5,20"
						// stores 1.5 as Skill and 20 as SkillChance at that level. An entry
						// without a second part fails on the index.
						var splittedValue = xmlHeroValueList.ElementAt(lvl).Value.Split(new char[] { ',' });
						statusValueList[index, stat, lvl] = float.Parse(splittedValue[0], CultureInfo.InvariantCulture);
						statusValueList[index, stat+1, lvl] = float.Parse(splittedValue[1], CultureInfo.InvariantCulture);
					}
				}
				var xmlHeroCostList = xmlHeroStatus.Element("costlist").Elements("cost");
				// Costs also need eleven entries, but GetStatusCost reads level+1, so entry 0 is
				// never charged.
				for(var lvl=0;lvl<=MaxLevel;lvl++)
				{
					statusCostList[index, stat, lvl] = int.Parse(xmlHeroCostList.ElementAt(lvl).Value);
				}
			}
			criticalChanceList[index] = int.Parse(xmlHero.Element("criticalchance").Value);
		}
	}
	
	static public void New()
	{
		isUnlockedList = new bool[Hero.TotalHeroes];
		isAssignedList = new bool[Hero.TotalHeroes];
		statusLevelList = new int[Hero.TotalHeroes, TotalStatus];
		cooldownTimeMarkList = new DateTime[Hero.TotalHeroes];
		for(var hero=0;hero<Hero.TotalHeroes;hero++)
		{
			isUnlockedList[hero] = false;
			isAssignedList[hero] = false;
			for(var stat=0;stat<TotalStatus;stat++)
			{
				statusLevelList[hero, stat] = 0;
			}
			// The cooldown mark is set to now, so every hero is ready at once.
			cooldownTimeMarkList[hero] = DateTime.Now;
		}
		// Gunner starts unlocked and assigned.
		isUnlockedList[(int)Hero.Id.Gunner] = true;
		isAssignedList[(int)Hero.Id.Gunner] = true;
		skipCount = 0;
	}
	
	static public void Load()
	{
		isUnlockedList = new bool[Hero.TotalHeroes];
		isAssignedList = new bool[Hero.TotalHeroes];
		statusLevelList = new int[Hero.TotalHeroes, TotalStatus];
		cooldownTimeMarkList = new DateTime[Hero.TotalHeroes];
		for(var hero=0;hero<Hero.TotalHeroes;hero++)
		{
			isUnlockedList[hero] = PlayerPrefsX.GetBool("hero_is_unlocked" + hero);
			isAssignedList[hero] = PlayerPrefsX.GetBool("hero_is_assigned" + hero);
			for(var stat=0;stat<TotalStatus;stat++)
			{
				// Keys join the hero and status indices, for example hero_status_level1_3.
				statusLevelList[hero, stat] = PlayerPrefsX.GetInt("hero_status_level" + hero + "_" + stat);
			}
			// Reverses Save: the stored string is parsed to a long and turned back into a DateTime
			// with FromBinary.
			cooldownTimeMarkList[hero] = DateTime.FromBinary(Convert.ToInt64(PlayerPrefsX.GetString("hero_cooldown_time_mark" + hero)));
		}
		skipCount = PlayerPrefsX.GetInt("hero_skip_count");
	}
	
	static public void Save()
	{
		for(var hero=0;hero<Hero.TotalHeroes;hero++)
		{
			PlayerPrefsX.SetBool("hero_is_unlocked" + hero, isUnlockedList[hero]);
			PlayerPrefsX.SetBool("hero_is_assigned" + hero, isAssignedList[hero]);
			for(var stat=0;stat<TotalStatus;stat++)
			{
				PlayerPrefsX.SetInt("hero_status_level" + hero + "_" + stat, statusLevelList[hero, stat]);
			}
			PlayerPrefsX.SetString("hero_cooldown_time_mark" + hero, cooldownTimeMarkList[hero].ToBinary().ToString());
		}
		PlayerPrefsX.SetInt("hero_skip_count", skipCount);
	}
	
	static public string GetName(Hero.Id id)
	{
		return nameList[(int)id];
	}
	
	static public string GetDescription(Hero.Id id)
	{
		return descriptionList[(int)id];
	}
	
	static public string GetStatusTitle(Hero.Id id, Status status)
	{
		return statusTitleList[(int)id, (int)status];	
	}
	
	static public string GetStatusDescription(Hero.Id id, Status status)
	{
		return statusDescriptionList[(int)id, (int)status];	
	}
	
	static public int GetLevel(Hero.Id id, Status status)
	{
		var statusIndex = (int)status;
		// A status past the last leveled one (SkillChance) uses Skill's level, so both skill
		// numbers advance together.
		if(statusIndex >= TotalStatus)
		{
			statusIndex = TotalStatus - 1;
		}
		return statusLevelList[(int)id, statusIndex];
	}
	
	static public void LevelUp(Hero.Id id, Status status)
	{
		if(!IsMaxLevel(id, status))
		{
			// Levels are capped at MaxLevel, and no gold is deducted here.
			statusLevelList[(int)id, (int)status] += 1;
		}
	}
	
	static public bool IsMaxLevel(Hero.Id id, Status status)
	{
		return statusLevelList[(int)id, (int)status] >= MaxLevel;
	}
	
	static public float GetStatusValue(Hero.Id id, Status status)
	{
		// Reads the column for the current level, so a hero at level 3 gets column 3.
		return statusValueList[(int)id, (int)status, HeroStatus.GetLevel(id, status)];	
	}
	
	static public int GetStatusCost(Hero.Id id, Status status)
	{
		if(!IsMaxLevel(id, status))
		{
			// Charges for the next level, so level 4 pays cost entry 5. At max level the result is
			// 0.
			return statusCostList[(int)id, (int)status, HeroStatus.GetLevel(id, status) + 1];
		}
		else
		{
			return 0;
		}
	}
	
	static public int GetUnlockingStage(Hero.Id id)
	{
		var intId = (int)id;
		// Gunner always unlocks at stage 1. The others read a config key ending in their number,
		// for example npc_unlocking_stage_2 for Rocketeer.
		return intId == (int)Hero.Id.Gunner ? 1 : (int)TelnotixDataLoader.config.GetNumber("npc_unlocking_stage_" + intId);
	}
	
	static public int GetCriticalChance(Hero.Id id)
	{
		return criticalChanceList[(int)id];	
	}
	
	static public bool IsUnlocked(Hero.Id id)
	{
		return isUnlockedList[(int)id];
	}
	
	static public bool IsAssigned(Hero.Id id)
	{
		return isAssignedList[(int)id];
	}
	
	static public bool IsCooldownReady(Hero.Id id)
	{
		return GetCooldownLeft(id).TotalSeconds <= 0;
	}
	
	static public TimeSpan GetCooldownLeft(Hero.Id id)
	{
		return cooldownTimeMarkList[(int)id] - DateTime.Now;
	}
	
	static public int GetSkipCost(Hero.Id id)
	{
		var baseValue = (int)TelnotixDataLoader.config.GetNumber("npc_skip_gold_base");
		var incrementValue = (int)TelnotixDataLoader.config.GetNumber("npc_skip_gold_increment");
		var limitValue = (int)TelnotixDataLoader.config.GetNumber("npc_skip_gold_limit");
		// The skip cost grows linearly with the skip count and is capped at the limit. With base
		// 10, increment 5 and limit 30, a count of 3 costs 25, and a count of 5 gives 35, which is
		// capped to 30.
		var cost = baseValue + incrementValue * skipCount;
		if(cost > limitValue)
		{
			cost = limitValue;
		}
		return cost;
	}
	
	static public void ActivateCooldown(Hero.Id id)
	{
		// Each hero's cooldown length comes from its own config key, in minutes.
		cooldownTimeMarkList[(int)id] = DateTime.Now.AddMinutes(TelnotixDataLoader.config.GetNumber("npc_cooldown_minutes_" + (int)id));
	}
	
	static public void Unlock(Hero.Id id)
	{
		isUnlockedList[(int)id] = true;
		// A newly unlocked hero is ready at once.
		cooldownTimeMarkList[(int)id] = DateTime.Now;
	}
	
	static public void Assign(Hero.Id id)
	{
		isAssignedList[(int)id] = true;
	}
	
	static public void Remove(Hero.Id id)
	{
		isAssignedList[(int)id] = false;
	}
	
	static public void SkipCooldown(Hero.Id id)
	{
		// Skipping does not change the count; IncreaseSkipCount is a separate call.
		cooldownTimeMarkList[(int)id] = DateTime.Now;
	}
	
	static public void IncreaseSkipCount()
	{
		skipCount += 1;
	}
}
