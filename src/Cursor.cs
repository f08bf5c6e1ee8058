/*
 * A layer with empty virtual hooks for animation start and end.
 */
using UnityEngine;

namespace ScenarioEngine
{
	public class Cursor : Layer
	{
		public virtual void OnStartAnimation( )
		{
		}

		public virtual void OnEndAnimation( )
		{
		}
	}//class Cursor
}//namespace ScenarioEngine
