/*
 * Holds static data for 21 enemy ids in parallel arrays indexed by the integer value of Enemy.Id.
 * LoadData fills names, texts, four stat values and sizes from the XML/Enemy resource, and the
 * getters read them back. A separate bool array records which enemies have been introduced: New
 * creates it empty, Load and Save move it to and from player prefs under one key, and Introduce
 * sets entries. LoadData must run before any getter, and New or Load before IsIntroduced or
 * Introduce.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class EnemyStatus
{
	/// <summary>
	/// The order matches the order of status elements in each XML enemy and the second index of
	/// statusValuesList.
	/// </summary>
	public enum Status
	{
		Hp,
		Damage,
		Speed,
		Gold
	}

	public const int TotalStatus = 4;

	private static string[] nameList;

	private static string[] descriptionList;

	private static string[] abilityList;

	private static string[] infoList;

	private static float[,] statusValuesList;

	private static Vector2[] sizeList;

	private static bool[] isIntroducedList;

	public static void LoadData()
	{
		nameList = new string[21];
		descriptionList = new string[21];
		abilityList = new string[21];
		infoList = new string[21];
		statusValuesList = new float[21, TotalStatus];
		sizeList = new Vector2[21];
		TextAsset xmlAsset = (TextAsset)Resources.Load("XML/Enemy");
		XDocument xmlDocument = XDocument.Parse(xmlAsset.text);
		System.Collections.Generic.IEnumerable<XElement> xmlEnemyList = xmlDocument.Root.Elements("enemy");
		// The XML needs at least 21 enemy elements, each with at least four status elements in Hp,
		// Damage, Speed, Gold order, or ElementAt throws.
		for (int i = 0; i < 21; i++)
		{
			XElement xmlEnemy = xmlEnemyList.ElementAt(i);
			nameList[i] = xmlEnemy.Element("name").Value.Trim();
			descriptionList[i] = xmlEnemy.Element("description").Value.Trim();
			abilityList[i] = xmlEnemy.Element("ability").Value.Trim();
			System.Collections.Generic.IEnumerable<XElement> xmlInfoList = xmlEnemy.Element("infolist").Elements("info");
			for (int j = 0; j < xmlInfoList.Count(); j++)
			{
				// Entries start null and Concat treats null as empty, so info texts A and B give
				// "- A\n- B\n"; an enemy with no info elements keeps null.
				infoList[i] = string.Concat(infoList[i], "- ", xmlInfoList.ElementAt(j).Value.Trim(), "\n");
			}
			System.Collections.Generic.IEnumerable<XElement> xmlStatusList = xmlEnemy.Element("statuslist").Elements("status");
			for (int k = 0; k < TotalStatus; k++)
			{
				// The invariant culture makes "0.015" parse the same on devices whose locale uses
				// a comma decimal separator.
				statusValuesList[i, k] = float.Parse(xmlStatusList.ElementAt(k).Value, CultureInfo.InvariantCulture);
			}
			float x = float.Parse(xmlEnemy.Element("width").Value, CultureInfo.InvariantCulture);
			float y = float.Parse(xmlEnemy.Element("height").Value, CultureInfo.InvariantCulture);
			sizeList[i] = new Vector2(x, y);
		}
	}

	public static void New()
	{
		isIntroducedList = new bool[21];
		for (int i = 0; i < 20; i++)
		{
			isIntroducedList[i] = false;
		}
	}

	public static void Load()
	{
		isIntroducedList = PlayerPrefsX.GetBoolArray("enemy_is_unlocked");
	}

	public static void Save()
	{
		PlayerPrefsX.SetBoolArray("enemy_is_unlocked", isIntroducedList);
	}

	public static string GetName(Enemy.Id id)
	{
		return nameList[(int)id];
	}

	public static string GetDescription(Enemy.Id id)
	{
		return descriptionList[(int)id];
	}

	public static string GetAbility(Enemy.Id id)
	{
		return abilityList[(int)id];
	}

	public static string GetInfo(Enemy.Id id)
	{
		return infoList[(int)id];
	}

	public static float GetStatusValue(Enemy.Id id, Status status)
	{
		return statusValuesList[(int)id, (int)status];
	}

	public static Vector2 GetSize(Enemy.Id id)
	{
		return sizeList[(int)id];
	}

	public static bool IsIntroduced(Enemy.Id id)
	{
		return isIntroducedList[(int)id];
	}

	public static bool IsFlying(Enemy.Id id)
	{
		return id == Enemy.Id.Flyer || id == Enemy.Id.MegaFlyer || id == Enemy.Id.GigaFlyer;
	}

	public static string GetSpeedCategory(Enemy.Id id)
	{
		float statusValue = GetStatusValue(id, Status.Speed);
		// Thresholds step by 0.00375, so a speed of 0.015 misses Fast at 0.016875 but passes
		// Medium at 0.013125.
		if (statusValue >= 0.020625f)
		{
			return "Very Fast";
		}
		if (statusValue >= 0.016875f)
		{
			return "Fast";
		}
		if (statusValue >= 0.013125f)
		{
			return "Medium";
		}
		if (statusValue >= 0.009375f)
		{
			return "Slow";
		}
		return "Very Slow";
	}

	public static void Introduce(Enemy.Id id)
	{
		isIntroducedList[(int)id] = true;
	}
}
