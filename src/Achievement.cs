/*
 * Tracks 24 achievements as parallel static arrays: text, targets and rewards loaded from XML, and
 * per-player progress, unlock and claim flags. LoadData fills the static arrays; New or Load must
 * then set the player arrays before Submit, ClaimAll or any query runs, and Save writes them back
 * through PlayerPrefsX. Submit advances progress and, on reaching the target, flags the
 * achievement and raises onUnlock then onUnlockedCountChange. ClaimAll pays every unlocked,
 * unclaimed reward as gems in one sum.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Linq;

public class Achievement
{
	public enum Type
	{
		Sum,
		Max,
		Unlock
	}

	public const int TotalAchievements = 24;

	//Static
	static private string[] titleList;
	static private string[] descriptionList;
	static private int[] targetList;
	static private int[] rewardList;

	//Player
	static private int[] progressList;
	static private bool[] isUnlockedList;
	static private bool[] isClaimedList;

	static public event Action<int> onUnlock;
	static public event Action<int> onUnlockedCountChange;

	static public void LoadData()
	{
		titleList = new string[TotalAchievements];
		descriptionList = new string[TotalAchievements];
		targetList = new int[TotalAchievements];
		rewardList = new int[TotalAchievements];

		var xmlAsset = (TextAsset)Resources.Load("XML/Achievement");
		var xmlDocument = XDocument.Parse(xmlAsset.text);

		var xmlAchievementList = xmlDocument.Root.Elements("achievement");

		// Reads exactly the first 24 achievement elements; ElementAt throws when the XML has
		// fewer, and any extras are ignored.
		for(var index=0;index<TotalAchievements;index++)
		{
			var xmlAchievement = xmlAchievementList.ElementAt(index);
			titleList[index] = xmlAchievement.Element("title").Value.Trim();
			targetList[index] = int.Parse(xmlAchievement.Element("target").Value);
			rewardList[index] = int.Parse(xmlAchievement.Element("reward").Value);
			// The target is parsed first, so {target} in the description becomes the target
			// written through GlobalServices.ToCurrencyFormat.
			descriptionList[index] = xmlAchievement.Element("description").Value.Trim().Replace("{target}", GlobalServices.ToCurrencyFormat(targetList[index]));
		}
	}

	static public void New()
	{
		progressList = new int[TotalAchievements];
		isUnlockedList = new bool[TotalAchievements];
		isClaimedList = new bool[TotalAchievements];
	}

	static public void Load()
	{
		progressList = PlayerPrefsX.GetIntArray("achievement_progress");
		isUnlockedList = PlayerPrefsX.GetBoolArray("achievement_is_unlocked");
		isClaimedList = PlayerPrefsX.GetBoolArray("achievement_is_claimed");
	}

	static public void Save()
	{
		PlayerPrefsX.SetIntArray("achievement_progress", progressList);
		PlayerPrefsX.SetBoolArray("achievement_is_unlocked", isUnlockedList);
		PlayerPrefsX.SetBoolArray("achievement_is_claimed", isClaimedList);
	}

	//Sum adds the value to the progress, Max keeps the highest value, Unlock unlocks at once
	static public void Submit(int id, Type type, int value)
	{
		// Once unlocked, further submissions are ignored, so progress stays at the value that
		// reached the target.
		if(isUnlockedList[id])
		{
			return;
		}
		switch(type)
		{
		case Type.Sum:
			progressList[id] += value;
			break;
		case Type.Max:
			// Progress 5 with value 3 stays 5; value 8 raises it to 8.
			progressList[id] = Math.Max(progressList[id], value);
			break;
		case Type.Unlock:
			progressList[id] = targetList[id];
			break;
		}
		// Unlocks on the submission that reaches or passes the target: Sum at 90 plus 15 against
		// 100 gives 105 and unlocks.
		if(progressList[id] >= targetList[id])
		{
			Unlock(id);
		}
	}

	static private void Unlock(int id)
	{
		isUnlockedList[id] = true;
		if(onUnlock != null)
		{
			onUnlock(id);
		}
		if(onUnlockedCountChange != null)
		{
			// The flag is set first, so the count passed already includes this achievement.
			onUnlockedCountChange(GetUnlockedCount());
		}
	}

	static public void ClaimAll()
	{
		var reward = 0;
		for(var index=0;index<TotalAchievements;index++)
		{
			if(isUnlockedList[index] && !isClaimedList[index])
			{
				isClaimedList[index] = true;
				reward += rewardList[index];
			}
		}
		if(reward > 0)
		{
			Data.AddGem(reward);
		}
	}

	static public bool HasUnclaimed()
	{
		for(var index=0;index<TotalAchievements;index++)
		{
			if(isUnlockedList[index] && !isClaimedList[index])
			{
				return true;
			}
		}
		return false;
	}

	static public int GetUnlockedCount()
	{
		return isUnlockedList.Count(isUnlocked => isUnlocked);
	}

	static public int GetClaimedReward()
	{
		var total = 0;
		for(var index=0;index<TotalAchievements;index++)
		{
			if(isClaimedList[index])
			{
				total += rewardList[index];
			}
		}
		return total;
	}

	static public string GetTitle(int id)
	{
		return titleList[id];
	}

	static public string GetDescription(int id)
	{
		return descriptionList[id];
	}

	static public int GetReward(int id)
	{
		return rewardList[id];
	}

	static public bool IsUnlocked(int id)
	{
		return isUnlockedList[id];
	}

	static public bool IsClaimed(int id)
	{
		return isClaimedList[id];
	}
}
