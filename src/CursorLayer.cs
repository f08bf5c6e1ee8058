/*
 * A layer that only carries a settable prefab name string.
 */
using UnityEngine;

namespace ScenarioEngine
{
	public class CursorLayer : Layer
	{
		public string prefabName { get; set; }
	}
}
