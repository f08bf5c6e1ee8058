using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// The text effect state; every effect is off at start.
	/// </summary>
	public static class StateController
	{
		public static bool istextShake;
		public static float textShakeWidth;
		public static bool istextFearfade;
		public static bool istextOutline;
		public static Color textOutlineColor;
	}
}
