using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Put by the game on the engine's GameObject; ScenarioEngine.Awake fetches it.
	/// </summary>
	public abstract class SaveFinishedListener : MonoBehaviour
	{
	}
}
