/*
 * Three modes for how the status bar is handled.
 */
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBStatusBarBehavior
	{
		Ignore, RespectButtons, Respect
	};

}
