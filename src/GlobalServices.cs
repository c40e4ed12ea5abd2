/*
 * Static string helpers for thousands separators, prefix removal and zero-padding numbers.
 */
using UnityEngine;

public class GlobalServices
{
	
	static public string ToCurrencyFormat(int value)
	{
		var valueString = value.ToString();
		// Commas go in from the right every three characters, so 1234567 (length 7) gets a comma
		// at 4 and then at 1, giving "1,234,567".
		for(int index = 3, length = valueString.Length;index < length;index += 3) 
		{
			valueString = valueString.Insert(length - index, ",");
		}
		return valueString;
	}
	
	static public string Substring(string main, string sub)
	{
		// Drops the first sub.Length characters without checking that main starts with sub.
		return main.Substring(sub.Length, main.Length - sub.Length);
	}
	
	static public string ShowDigit(int value, int digit)
	{
		var valueString = value.ToString();
		// Pads on the left, so ShowDigit(7, 3) gives "007"; longer values stay unchanged.
		while(valueString.Length < digit)
		{
			valueString = valueString.Insert(0, "0");
		}
		return valueString;
	}
}
