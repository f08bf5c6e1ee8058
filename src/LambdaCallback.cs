using System;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Runs a callback from a delegate list such as a tween's onFinished.
	/// </summary>
	public class LambdaCallback : MonoBehaviour
	{
		private Action callback;
		private bool once;

		public static LambdaCallback Create( GameObject gameObject, Action callback, bool once )
		{
			LambdaCallback lambda = gameObject.AddComponent<LambdaCallback>( );
			lambda.callback = callback;
			lambda.once = once;
			return lambda;
		}

		public void Exec( )
		{
			if( this.callback == null )
			{
				return;
			}
			Action action = this.callback;
			if( this.once )
			{
				// 一度きりなら自分を外す
				this.callback = null;
				Destroy( this );
			}
			action( );
		}
	}
}
