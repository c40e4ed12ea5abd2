/*
 * Keeps the gold-pack catalog text, parsed from a bundled XML resource, and one timestamp that
 * marks when the free pack can be claimed again. LoadData must run before GetDescription, because
 * it fills the description array. Pack gold values and prices come from the remote config, not
 * from that XML. New, Load and Save manage the timestamp, which is stored as the binary form of a
 * DateTime inside a string preference.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public class GoldPack
{
	public const int TotalPacks = 4;
	
	static private string[] descriptionList;
	static private int[] valueList;
	static private float[] costList;
	
	static private DateTime freeTimeMark;
	
	static public void LoadData()
	{
		descriptionList = new string[TotalPacks];
		valueList = new int[TotalPacks];
		costList = new float[TotalPacks];
		
		var xmlAsset = (TextAsset)Resources.Load("XML/GoldPack");
		var xmlDocument = XDocument.Parse(xmlAsset.text);
		
		var xmlGoldPackList = xmlDocument.Root.Elements("goldpack");
		
		// Reads exactly TotalPacks entries in document order. ElementAt throws if the XML has
		// fewer goldpack elements, and any extra elements are ignored.
		for(var index=0;index<TotalPacks;index++)
		{
			var xmlGoldPack = xmlGoldPackList.ElementAt(index);
			descriptionList[index] = xmlGoldPack.Element("description").Value.Trim();
			valueList[index] = int.Parse(xmlGoldPack.Element("value").Value);
			costList[index] = float.Parse(xmlGoldPack.Element("cost").Value, CultureInfo.InvariantCulture);
		}
	}
	
	static public void New()
	{
		// A new profile must wait one day before its first free claim.
		freeTimeMark = DateTime.Now.AddDays(1);
	}
	
	static public void Load()
	{
		freeTimeMark = DateTime.FromBinary(Convert.ToInt64(PlayerPrefsX.GetString("gold_free_time_mark")));
	}
	
	static public void Save()
	{
		PlayerPrefsX.SetString("gold_free_time_mark", freeTimeMark.ToBinary().ToString());
	}
	
	static public bool IsFreeCooldownReady()
	{
		// A zero or negative remainder means the mark has already passed.
		return GetFreeCooldownLeft().TotalSeconds <= 0;
	}
	
	static public TimeSpan GetFreeCooldownLeft()
	{
		return freeTimeMark - DateTime.Now;
	}
	
	static public void ClaimFree()
	{
		freeTimeMark = DateTime.Now.AddHours(TelnotixDataLoader.config.GetNumber("free_iap_cooldown_hours"));
	}
	
	static public void OpenPack(Id id)
	{
		Data.AddGold(GetValue(id));
	}
	
	static public string GetDescription(Id id)
	{
		// The {value} placeholder is filled with the pack's current gold amount, so the free
		// pack's text follows stage progress.
		return descriptionList[(int)id].Replace("{value}", GlobalServices.ToCurrencyFormat(GetValue(id)));
	}
	
	static public int GetValue(Id id)
	{
		if(id == Id.Free)
		{
			var modifier = TelnotixDataLoader.config.GetNumber("free_gold_modifier");
			// The free pack pays the reward for the stage picked by the cleared count,
			// integer-divided by the modifier. For example, a reward of 500 with a modifier of 4
			// gives 125. The modifier is truncated first, so 2.5 acts as 2.
			return Stage.GetReward(Stage.GetClearedCount()) / (int)modifier;
		}
		// Paid packs read a config key that ends in the enum's number, so Pack2 reads
		// gold_pack_value_2.
		return (int)TelnotixDataLoader.config.GetNumber("gold_pack_value_" + (int)id);
	}
	
	static public float GetCost(Id id)
	{
		return (float)TelnotixDataLoader.config.GetNumber("gold_pack_price_" + (int)id);
	}
	
	public enum Id
	{
		Free,
		Pack1,
		Pack2,
		Pack3
	}
}
