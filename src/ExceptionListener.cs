using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Put by the game on the engine's GameObject; told of each error of the engine.
	/// </summary>
	public abstract class ExceptionListener : MonoBehaviour
	{
		public abstract void OnException( ScenarioEngineException e );
	}
}
