/*
 * Holds per-refugee data read from the XML/Refugee resource, indexed by Refugee.Id, and whether
 * each refugee has been introduced, saved under one PlayerPrefsX key per index. The life and gold
 * rewards include the levels of the Refugee branch of UpgradeTree. LoadData must run before the
 * getters, and New or Load must run before IsIntroduced, Introduce or Save.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public class RefugeeStatus
{
	
	public const int TotalRefugees = 2;
	
	//Static
	static private string[] nameList;
	static private string[] descriptionList;
	static private float[] speedList;
	static private int[] lifeRewardList;
	static private float[] goldPercentageRewardList;
	static private Vector2[] sizeList;
	
	//Player
	static private bool[] isIntroducedList;
	
	static public void LoadData()
	{
		nameList = new string[TotalRefugees];
		descriptionList = new string[TotalRefugees];
		speedList = new float[TotalRefugees];
		lifeRewardList = new int[TotalRefugees];
		goldPercentageRewardList = new float[TotalRefugees];
		sizeList = new Vector2[TotalRefugees];
		
		var xmlAsset = (TextAsset)Resources.Load("XML/Refugee");
		var xmlDocument = XDocument.Parse(xmlAsset.text);
		
		var xmlRefugeeList = xmlDocument.Root.Elements("refugee");
		
		// Reads the first TotalRefugees refugee elements in document order, so their order must
		// follow Refugee.Id; ElementAt throws if fewer are present.
		for(var index=0;index<TotalRefugees;index++)
		{
			var xmlRefugee = xmlRefugeeList.ElementAt(index);
			nameList[index] = xmlRefugee.Element("name").Value.Trim();
			descriptionList[index] = xmlRefugee.Element("description").Value.Trim();
			// Decimal values parse with the invariant culture, so the XML uses a point as the
			// decimal mark.
			speedList[index] = float.Parse(xmlRefugee.Element("speed").Value, CultureInfo.InvariantCulture);
			lifeRewardList[index] = int.Parse(xmlRefugee.Element("life").Value);
			goldPercentageRewardList[index] = float.Parse(xmlRefugee.Element("gold").Value, CultureInfo.InvariantCulture);
			// The width and height elements form the size as (width, height).
			sizeList[index] = new Vector2(float.Parse(xmlRefugee.Element("width").Value, CultureInfo.InvariantCulture), float.Parse(xmlRefugee.Element("height").Value, CultureInfo.InvariantCulture));
		}
	}
	
	static public void New()
	{
		isIntroducedList = new bool[TotalRefugees];
		for(var index=0;index<TotalRefugees;index++)
		{
			isIntroducedList[index] = false;
		}
	}
	
	static public void Load()
	{
		isIntroducedList = new bool[TotalRefugees];
		for(var index=0;index<TotalRefugees;index++)
		{
			// Each key is the prefix plus the index, for example refugee_is_introduced1 for the
			// second refugee.
			isIntroducedList[index] = PlayerPrefsX.GetBool("refugee_is_introduced" + index);
		}
	}
	
	static public void Save()
	{
		for(var index=0;index<TotalRefugees;index++)
		{
			PlayerPrefsX.SetBool("refugee_is_introduced" + index, isIntroducedList[index]);
		}
	}
	
	static public string GetName(Refugee.Id id)
	{
		return nameList[(int)id];
	}
	
	static public string GetDescription(Refugee.Id id)
	{
		return descriptionList[(int)id];
	}
	
	static public float GetSpeed(Refugee.Id id)
	{
		return speedList[(int)id];
	}
	
	//Level 1 of the Refugee branch of the upgrade tree adds life
	static public int GetLifeReward(Refugee.Id id)
	{
		var value = lifeRewardList[(int)id];
		// A base life of 1 with a level 1 value of 2 gives 3; the upgrade value is truncated to
		// int.
		if(UpgradeTree.IsUpgraded(UpgradeTree.Branch.Refugee, 1))
		{
			value += (int)UpgradeTree.GetValue(UpgradeTree.Branch.Refugee, 1);
		}
		return value;
	}
	
	//Percentage of the stage reward given when life is full; level 2 of the Refugee branch adds to it
	static public float GetGoldPercentageReward(Refugee.Id id)
	{
		var value = goldPercentageRewardList[(int)id];
		if(UpgradeTree.IsUpgraded(UpgradeTree.Branch.Refugee, 2))
		{
			// The upgrade is added as percentage points: a base of 10 with a level 2 value of 5
			// gives 15.
			value += UpgradeTree.GetValue(UpgradeTree.Branch.Refugee, 2);
		}
		return value;
	}
	
	static public Vector2 GetSize(Refugee.Id id)
	{
		return sizeList[(int)id];
	}
	
	static public bool IsIntroduced(Refugee.Id id)
	{
		return isIntroducedList[(int)id];
	}
	
	static public void Introduce(Refugee.Id id)
	{
		isIntroducedList[(int)id] = true;
	}
}
