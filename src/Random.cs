/*
 * Wraps UnityEngine.Random in static helpers for integers, floats, coin flips, a ±1 direction and
 * percent-based success rolls built on the float draw.
 */
using UnityEngine;

/// <summary>
/// 乱数クラス
/// </summary>
public class Random
{

	public Random()
	{

	}

	public static int Range( int min , int max )
	{
		return UnityEngine.Random.Range( min , max );
	}

	public static bool GetBoolean()
	{
		return UnityEngine.Random.Range( 0 , 2 ) == 0 ? true : false;
	}

	public static int GetInteger( int min , int max )
	{
		// Unity's integer Range excludes max, so adding one makes max reachable; for 1 and 6 this
		// yields 1 through 6.
		return UnityEngine.Random.Range( min , max + 1 );
	}

	public static float GetFloat( float min , float max )
	{
		return UnityEngine.Random.Range( min , max );
	}

	/// <summary>
	/// パーセンテージを取得
	/// </summary>
	public static float GetPercentage()
	{
		return GetFloat( 0.0f , 1.0f );
	}

	/// <summary>
	/// 確率を取得
	/// </summary>
	public static float GetChance()
	{
		return GetFloat( 1.0f , 100.0f );
	}

	/// <summary>
	/// 向きを取得
	/// </summary>
	public static int GetDirection()
	{
		return GetBoolean() == true ? - 1 : 1;
	}

	/// <summary>
	/// 確率用
	/// </summary>
	public static bool IsSuccess(float rate)
	{
		// GetChance spans 1 to 100 inclusive, so a rate of 100 always succeeds and a rate below 1
		// never does.
		return GetChance() <= rate;
	}

}
