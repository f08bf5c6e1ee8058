using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// One registered component of type T. Awake registers it; instance makes a GameObject named
	/// after T holding a new T when none is registered.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T instance
		{
			get
			{
				if( _instance == null )
				{
					_instance = new GameObject( typeof( T ).Name ).AddComponent<T>( );
				}
				return _instance;
			}
		}

		protected virtual void Awake( )
		{
			_instance = this as T;
		}
	}
}
