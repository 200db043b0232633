using UnityEngine;

namespace MoreMountains.NiceVibrations
{
	/// <summary>
	/// This enum describes all the different haptic types
	/// </summary>
	public enum HapticTypes
	{
		/// <summary>
		/// a short tick
		/// </summary>
		Selection = 0,
		/// <summary>
		/// Maps to the 'success' notificaiton on iOS, the 'short continuous pulse' on android 
		/// </summary>
		Success = 1,
		/// <summary>
		/// Maps to the 'warning' notification on iOS, a 'double quick pulse' on android.
		/// </summary>
		Warning = 2,
		/// <summary>
		/// Maps to the 'error' notification on iOS, a 'three quick pulses' on android.
		/// </summary>
		Failure = 3,
		/// <summary>
		/// A light impact
		/// </summary>
		LightImpact = 4,
		/// <summary>
		/// A medium impact
		/// </summary>
		MediumImpact = 5,
		/// <summary>
		/// A heavy impact
		/// </summary>
		HeavyImpact = 6,
		/// <summary>
		/// No haptic feedback is played
		/// </summary>
		None = 7
	}
}
