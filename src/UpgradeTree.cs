/*
 * Holds the upgrade definitions and the player's level in each branch as static state. LoadData
 * reads the title, description, value and cost for levels 1 to MaxLevel of every branch from an
 * XML resource. New or Load must set levelList before any level method runs. Save and Load persist
 * the levels under one PlayerPrefsX key, and level 0 means a branch has no upgrade.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class UpgradeTree {
	public enum Branch {Gold, Critical, Refugee, Ability1, Ability2, Ability3};
	public const int TotalBranches = 6;
	/// <summary>
	/// The tables are sized MaxLevel+1 so a level number indexes them directly. Column 0 is never
	/// filled, so a getter asked for level 0 returns null or 0.
	/// </summary>
	public const int MaxLevel = 4;

	static string[,] titleList;
	static string[,] descriptionList;
	static int[,] costList;
	static float[,] valueList;
	static int[] levelList;

//----------------------------------------------------------------------
// System methods
//----------------------------------------------------------------------

	public static void LoadData () {
		titleList = new string[TotalBranches, MaxLevel+1];
		descriptionList = new string[TotalBranches, MaxLevel+1];
		costList = new int[TotalBranches, MaxLevel+1];
		valueList = new float[TotalBranches, MaxLevel+1];
		TextAsset textAsset = Resources.Load("XML/UpgradeTree") as TextAsset;
		XDocument xml = XDocument.Parse(textAsset.text);
		IEnumerable<XElement> branchList = xml.Root.Elements("branch");
		for (int i=0; i<TotalBranches; i++) {
			// Branches and levels are read by position. The i-th branch element must match Branch
			// value i, and its level elements must run in order from level 1.
			XElement branchElement = branchList.ElementAt<XElement>(i);
			IEnumerable<XElement> levelElements = branchElement.Elements("level");
			for (int j=1; j<=MaxLevel; j++) {
				XElement levelElement = levelElements.ElementAt<XElement>(j-1);
				titleList[i, j] = levelElement.Element("title").Value.Trim();
				descriptionList[i, j] = levelElement.Element("description").Value.Trim();
				valueList[i, j] = float.Parse(levelElement.Element("value").Value, CultureInfo.InvariantCulture);
				costList[i, j] = int.Parse(levelElement.Element("cost").Value);
				// A {value} placeholder in the description is replaced with the parsed value, so a
				// value of 0.5 puts 0.5 into the text.
				descriptionList[i, j] = descriptionList[i, j].Replace("{value}", valueList[i, j].ToString());
			}
		}
	}

	public static void New () {
		levelList = new int[TotalBranches];
		for (int i=0; i<TotalBranches; i++) {
			levelList[i] = 0;
		}
	}

	public static void Load () {
		levelList = PlayerPrefsX.GetIntArray("upgrade_tree_level");
	}

	public static void Save () {
		PlayerPrefsX.SetIntArray("upgrade_tree_level", levelList);
	}

//----------------------------------------------------------------------
// Accessors and public methods
//----------------------------------------------------------------------

	public static void LevelUp (Branch branch) {
		// Levels stop at MaxLevel; no cost is charged here.
		if (!IsMaxLevel(branch)) {
			++levelList[(int)branch];
		}
	}

	public static bool IsMaxLevel (Branch branch) {
		return levelList[(int)branch]>=MaxLevel;
	}

	public static void Reset () {
		for (int i=0; i<TotalBranches; i++) {
			levelList[i] = 0;
		}
	}

	public static bool IsUpgraded (Branch branch, int level) {
		// Returns true for every level up to the current one: at level 3, levels 1 to 3 count as
		// upgraded.
		return levelList[(int)branch]>=level;
	}

//----------------------------------------------------------------------
// Getters
//----------------------------------------------------------------------

	public static string GetTitle (Branch branch, int level) {
		return titleList[(int)branch, level];
	}

	public static string GetDescription (Branch branch, int level) {
		return descriptionList[(int)branch, level];
	}

	public static int GetCost (Branch branch, int level) {
		return costList[(int)branch, level];
	}

	public static float GetValue (Branch branch, int level) {
		return valueList[(int)branch, level];
	}

	public static int GetLevel (Branch branch) {
		return levelList[(int)branch];
	}
}
