/*
 * Holds the stage table read from the XML/Stage resource, the player's progress saved through
 * PlayerPrefsX, and the spawn list of the game being played. Stages are numbered from 1: 1 to 29
 * are normal, 30 is the final stage and 31 is survival. The arrays are sized TotalStages + 1 so
 * that a stage number indexes them directly. Select and then Start build the list, the game pulls
 * enemies with SpawnEnemy until IsEnd, and in survival NextSurvivalWave builds a longer list.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public class Stage
{
	public const int TotalStages = 31;
	public const int TotalNormalStages = 29;
	public const int FinalStage = 30;
	public const int SurvivalStage = 31;
	public const int MaxGem = 3;

	//Survival: each wave has more enemies, comes faster and draws from more kinds of the stage's list
	public const int SurvivalBaseCount = 10;
	public const int SurvivalCountIncrement = 3;
	public const float SurvivalIntervalDecrement = 0.1f;
	public const float SurvivalMinInterval = 0.5f;

	//Static
	static private string[] captionList;
	static private string[] descriptionList;
	static private float[] intervalList;
	static private Enemy.Id[][] enemyList;

	//Player
	static private bool[] isClearedList;
	static private int[] gemList;
	static private int survivalLongestWave;

	//Current game
	static private int selectedStage = 1;
	static private Enemy.Id[] currentEnemyList;
	static private int spawnCount;
	static private int currentWave;

	static public void LoadData()
	{
		captionList = new string[TotalStages + 1];
		descriptionList = new string[TotalStages + 1];
		intervalList = new float[TotalStages + 1];
		enemyList = new Enemy.Id[TotalStages + 1][];

		var xmlAsset = (TextAsset)Resources.Load("XML/Stage");
		var xmlDocument = XDocument.Parse(xmlAsset.text);

		var xmlStageList = xmlDocument.Root.Elements("stage");

		// Stage N comes from the N-th stage element in document order; ElementAt throws if fewer
		// are present.
		for(var stage=1;stage<=TotalStages;stage++)
		{
			var xmlStage = xmlStageList.ElementAt(stage - 1);
			captionList[stage] = xmlStage.Element("caption").Value.Trim();
			descriptionList[stage] = xmlStage.Element("description").Value.Trim();
			intervalList[stage] = float.Parse(xmlStage.Element("interval").Value, CultureInfo.InvariantCulture);
			// Names are comma separated and blank entries are dropped, so a trailing comma adds
			// nothing; Enum.Parse throws on a name that is not an Enemy.Id member.
			enemyList[stage] = xmlStage.Element("enemylist").Value
				.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(value => (Enemy.Id)Enum.Parse(typeof(Enemy.Id), value.Trim()))
				.ToArray();
		}
	}

	static public void New()
	{
		isClearedList = new bool[TotalStages + 1];
		gemList = new int[TotalStages + 1];
		survivalLongestWave = 0;
	}

	static public void Load()
	{
		isClearedList = PlayerPrefsX.GetBoolArray("stage_is_cleared");
		gemList = PlayerPrefsX.GetIntArray("stage_gem");
		survivalLongestWave = PlayerPrefsX.GetInt("stage_survival_longest_wave");
	}

	static public void Save()
	{
		PlayerPrefsX.SetBoolArray("stage_is_cleared", isClearedList);
		PlayerPrefsX.SetIntArray("stage_gem", gemList);
		PlayerPrefsX.SetInt("stage_survival_longest_wave", survivalLongestWave);
	}

	//Selection
	static public void Select(int stage)
	{
		selectedStage = stage;
	}

	static public int GetSelectedStage()
	{
		return selectedStage;
	}

	static public bool IsFinal()
	{
		return selectedStage == FinalStage;
	}

	static public bool IsSurvival()
	{
		return selectedStage == SurvivalStage;
	}

	static public string GetCaption(int stage)
	{
		return captionList[stage];
	}

	static public string GetDescription(int stage)
	{
		return descriptionList[stage];
	}

	//Progress of the player
	static public bool IsUnlocked(int stage)
	{
		// Stage 1 is always open; every other stage, survival included, opens when the one before
		// it is cleared.
		return stage == 1 || IsCleared(stage - 1);
	}

	static public bool IsCleared(int stage)
	{
		return isClearedList[stage];
	}

	static public bool IsPerfect(int stage)
	{
		return gemList[stage] >= MaxGem;
	}

	static public int GetGemAcquired(int stage)
	{
		return gemList[stage];
	}

	static public int GetUnlockedCount()
	{
		var count = 0;
		for(var stage=1;stage<=TotalStages;stage++)
		{
			if(IsUnlocked(stage))
			{
				count++;
			}
		}
		return count;
	}

	static public int GetClearedCount()
	{
		var count = 0;
		for(var stage=1;stage<=TotalStages;stage++)
		{
			if(IsCleared(stage))
			{
				count++;
			}
		}
		return count;
	}

	static public int GetTotalGem()
	{
		var total = 0;
		// Only normal stages are summed, matching Clear, which only awards gems for them.
		for(var stage=1;stage<=TotalNormalStages;stage++)
		{
			total += gemList[stage];
		}
		return total;
	}

	static public int GetReward(int stage)
	{
		// Numbers below 1 give no reward; any other number reads the key stage_reward_N from the
		// loaded configuration, which must not be null.
		if(stage < 1)
		{
			return 0;
		}
		return (int)TelnotixDataLoader.config.GetNumber("stage_reward_" + stage);
	}

	static public int GetCurrentReward()
	{
		return GetReward(selectedStage);
	}

	//Clears the selected stage; only the normal stages give gems, the best result is kept
	static public void Clear(int gem)
	{
		// The selected stage is marked cleared whatever it is, including the final and survival
		// stages.
		isClearedList[selectedStage] = true;
		// Only an improvement credits gems, and only by the difference: going from 1 to 3 adds 2
		// through Data.AddGem.
		if(selectedStage <= TotalNormalStages && gem > gemList[selectedStage])
		{
			var previous = gemList[selectedStage];
			gemList[selectedStage] = gem;
			Data.AddGem(gem - previous);
		}
		if(IsFinal())
		{
			Achievement.Submit(20, Achievement.Type.Unlock, 1);
		}
		// The perfect normal stages are recounted after every clear and sent as the value of a Max
		// achievement.
		var perfectCount = 0;
		for(var stage=1;stage<=TotalNormalStages;stage++)
		{
			if(IsPerfect(stage))
			{
				perfectCount++;
			}
		}
		Achievement.Submit(21, Achievement.Type.Max, perfectCount);
	}

	//Current game
	static public void Start()
	{
		currentWave = 1;
		PrepareEnemies();
	}

	static private void PrepareEnemies()
	{
		spawnCount = 0;
		if(!IsSurvival())
		{
			// Normal stages use the table's own array, in the XML's order.
			currentEnemyList = enemyList[selectedStage];
		}
		else
		{
			var pool = enemyList[SurvivalStage];
			// Wave 1 draws from the first 2 kinds and has 10 enemies; wave 3 draws from the first
			// 4 kinds and has 16. Random.Range excludes its upper bound.
			var kinds = Math.Min(pool.Length, currentWave + 1);
			var count = SurvivalBaseCount + (currentWave - 1) * SurvivalCountIncrement;
			currentEnemyList = new Enemy.Id[count];
			for(var index=0;index<count;index++)
			{
				currentEnemyList[index] = pool[Random.Range(0, kinds)];
			}
		}
	}

	static public Enemy.Id SpawnEnemy()
	{
		// The post-increment returns the current entry and then moves on; check IsEnd first,
		// because a call past the end throws.
		return currentEnemyList[spawnCount++];
	}

	static public bool IsEnd()
	{
		return spawnCount >= currentEnemyList.Length;
	}

	static public float GetCurrentInterval()
	{
		if(!IsSurvival())
		{
			return intervalList[selectedStage];
		}
		// With a base of 2 s, wave 6 gets 1.5 s; the interval never drops below 0.5 s.
		return Math.Max(SurvivalMinInterval, intervalList[SurvivalStage] - (currentWave - 1) * SurvivalIntervalDecrement);
	}

	static public float GetCurrentProgress()
	{
		if(currentEnemyList.Length == 0)
		{
			// An empty list counts as done, which also avoids a division by zero.
			return 1f;
		}
		return (float)spawnCount / currentEnemyList.Length;
	}

	//Survival
	static public int GetCurrentWave()
	{
		return currentWave;
	}

	static public void NextSurvivalWave()
	{
		currentWave++;
		// Rebuilding the list also resets spawnCount for the new wave.
		PrepareEnemies();
	}

	static public void SubmitSurvivalWave()
	{
		// Only the best wave reached is kept, and Save stores it.
		if(currentWave > survivalLongestWave)
		{
			survivalLongestWave = currentWave;
		}
		Achievement.Submit(22, Achievement.Type.Max, currentWave);
	}

	static public int GetSurvivalLongestWave()
	{
		return survivalLongestWave;
	}
}
