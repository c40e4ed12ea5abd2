/*
 * Static item catalog. LoadData reads names, descriptions and values from the XML resource. New
 * resets the per-player stock and free-claim time. Load and Save persist them through
 * PlayerPrefsX. Prices and the free cooldown length come from the loaded config rather than the
 * XML.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Linq;

public class Item
{
	
	public enum Id
	{
		Random,
		Heal,
		Refresh,
		Robot
	}
	
	/// <summary>
	/// Must match the number of Id members; every array is indexed by (int)id.
	/// </summary>
	public const int TotalItems = 4;

	static private string[] nameList;
	static private string[] descriptionList;
	static private int[] valueList;
	static private int[] costList;
	static private DateTime freeTimeMark;
	static private int[] stockList;

	static public void LoadData() 
	{
		nameList = new string[TotalItems];
		descriptionList = new string[TotalItems];
		valueList = new int[TotalItems];
		costList = new int[TotalItems];
		
		var xmlAsset = (TextAsset)Resources.Load("XML/Item");
		var xmlDocument = XDocument.Parse(xmlAsset.text);

		var xmlItemList = xmlDocument.Root.Elements("item");
		
		for(var index=0;index<TotalItems;index++)
		{
			// Items are read by position, so the XML order must match the Id order, and fewer than
			// four item elements throws.
			var xmlItem = xmlItemList.ElementAt(index);
			nameList[index] = xmlItem.Element("name").Value.Trim();
			descriptionList[index] = xmlItem.Element("description").Value.Trim();
			valueList[index] = int.Parse(xmlItem.Element("value").Value);
			costList[index] = int.Parse(xmlItem.Element("cost").Value);
			// Fills the {value} placeholder, so a description "Heals {value}" with value 30
			// becomes "Heals 30".
			descriptionList[index] = descriptionList[index].Replace("{value}", valueList[index].ToString());
		}
	}

	static public void New()
	{
		// A new profile must wait a full day before the first free claim.
		freeTimeMark = DateTime.Now.AddDays(1);
		stockList = new int[TotalItems];
		for(var index=0;index<TotalItems;index++)
		{
			stockList[index] = 0;
		}
	}

	static public void Load()
	{
	    // The time mark is stored as the string form of DateTime.ToBinary and restored the same
	    // way.
	    freeTimeMark = DateTime.FromBinary(Convert.ToInt64(PlayerPrefsX.GetString("item_free_time_mark")));
		stockList = PlayerPrefsX.GetIntArray("item_stock");
	}

	static public void Save()
	{
		PlayerPrefsX.SetString("item_free_time_mark", freeTimeMark.ToBinary().ToString());
		PlayerPrefsX.SetIntArray("item_stock", stockList);

	}
	
	static public bool IsFreeCooldownReady()
	{
		return GetFreeCooldownLeft().TotalSeconds <= 0;
	}
	
	static public TimeSpan GetFreeCooldownLeft()
	{
		return freeTimeMark - DateTime.Now;
	}
	
	static public void ClaimFree()
	{
		// Each claim restarts the cooldown from now, using the configured number of hours.
		freeTimeMark = DateTime.Now.AddHours(TelnotixDataLoader.config.GetNumber("free_iap_cooldown_hours"));
	}
	
	static public void AddStock(Id id, int value=1)
	{
		if(id != Id.Random)
		{
			// Random has no stock of its own, so adding it does nothing.
			stockList[(int)id] += value;
		}
	}
	
	static public void Use(Id id)
	{
		stockList[(int)id] -= 1;
	}
	
	static public string GetName(Id id)
	{
		return nameList[(int)id];
	}
	
	static public string GetDescription(Id id)
	{
		return descriptionList[(int)id];
	}
	
	static public int GetValue(Id id)
	{
		return valueList[(int)id];
	}
	
	static public int GetCost(Id id)
	{
		// Reads the price from config by index, for example Heal uses "item_price_1".
		return (int)TelnotixDataLoader.config.GetNumber("item_price_" + (int)id);
	}
	
	static public int GetStock(Id id)
	{
		return stockList[(int)id];
	}
}
