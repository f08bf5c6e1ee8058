/*
 * Short accessors for MonoBehaviour subclasses: getComponent fetches or adds a component, and the
 * position properties all read and write the transform's localPosition.
 */
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Shortcuts to this GameObject's components, local position and active state.
	/// </summary>
	public class BaseComponent : MonoBehaviour
	{
		/// <summary>
		/// This GameObject's T, added when there is none.
		/// </summary>
		public T getComponent<T>( ) where T : Component
		{
			T component = this.GetComponent<T>( );
			// Unity's equality makes a missing component equal null, so only the first call adds
			// one.
			if( component == null )
			{
				component = this.gameObject.AddComponent<T>( );
			}
			return component;
		}

		public Transform trans
		{
			get { return this.transform; }
		}

		public Vector3 vec3
		{
			get { return this.transform.localPosition; }
			set { this.transform.localPosition = value; }
		}

		public Vector2 vec2
		{
			get { return this.vec3; }
			// Keeps z: setting (3, 4) on a position of (1, 2, 5) gives (3, 4, 5).
			set { this.vec3 = new Vector3( value.x, value.y, this.vec3.z ); }
		}

		public float x
		{
			get { return this.vec3.x; }
			// localPosition is a struct copy, so each axis setter writes back a whole new vector.
			set { this.vec3 = new Vector3( value, this.vec3.y, this.vec3.z ); }
		}

		public float y
		{
			get { return this.vec3.y; }
			set { this.vec3 = new Vector3( this.vec3.x, value, this.vec3.z ); }
		}

		public float z
		{
			get { return this.vec3.z; }
			set { this.vec3 = new Vector3( this.vec3.x, this.vec3.y, value ); }
		}

		public void Activate( )
		{
			this.gameObject.SetActive( true );
		}

		public void Deactivate( )
		{
			this.gameObject.SetActive( false );
		}
	}
}
