using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Reads texts from Application.streamingAssetsPath. Requests wait in one queue and finish one a
	/// frame, in the order queued.
	/// </summary>
	public class StreamingAssetsLoader : MonoBehaviour
	{
		private static StreamingAssetsLoader loader;

		private Queue<Action> requests = new Queue<Action>( );

		/// <summary>
		/// The file's text; empty when it is missing.
		/// </summary>
		public static void Queue( string filename, Action<string> callback )
		{
			if( loader == null )
			{
				loader = new GameObject( "StreamingAssetsLoader" ).AddComponent<StreamingAssetsLoader>( );
			}
			loader.requests.Enqueue( delegate( ) {
				string path = Path.Combine( Application.streamingAssetsPath, filename );
				callback( File.Exists( path ) ? File.ReadAllText( path ) : string.Empty );
			} );
		}

		private void Update( )
		{
			if( this.requests.Count > 0 )
			{
				this.requests.Dequeue( )( );
			}
		}
	}
}
