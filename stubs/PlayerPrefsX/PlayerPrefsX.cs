// Stand-in for PlayerPrefsX: typed and array preferences kept in UnityEngine.PlayerPrefs (bools as 0/1, arrays as comma-separated strings).
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool GetBool(string key)
	{
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : false;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : 0;
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : string.Empty;
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static int[] GetIntArray(string key)
	{
		return Array.ConvertAll(GetItems(key), item => int.Parse(item, CultureInfo.InvariantCulture));
	}

	public static void SetIntArray(string key, int[] values)
	{
		// Arrays are kept here as comma-separated text, not as the Base64 byte encoding that
		// PlayerPrefsX uses, so an array saved by one cannot be read by the other.
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, v => v.ToString(CultureInfo.InvariantCulture))));
	}

	public static bool[] GetBoolArray(string key)
	{
		return Array.ConvertAll(GetItems(key), item => item != "0");
	}

	public static void SetBoolArray(string key, bool[] values)
	{
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, v => v ? "1" : "0")));
	}

	private static string[] GetItems(string key)
	{
		string text = GetString(key);
		return text.Length == 0 ? new string[0] : text.Split(',');
	}
}
