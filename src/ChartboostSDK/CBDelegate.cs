/*
 * Declares level-type and click-error enumerations as plain value lists.
 */
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBLevelType
	{
		/// <summary>
		/// Starting at 1 numbers the remaining members 2 through 5.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1, CURRENT_AREA, CHARACTER_LEVEL, OTHER_SEQUENTIAL, OTHER_NONSEQUENTIAL
	}

	public enum CBClickError
	{
		UriInvalid, UriUnrecognized, AgeGateFailure, Internal
	};
}
