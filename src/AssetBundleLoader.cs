using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Loads downloaded asset bundles, &lt;AbsoluteResourceRootPath&gt;/&lt;path&gt;.unity3d. Requests wait in one
	/// queue and finish one a frame, in the order queued.
	/// </summary>
	public class AssetBundleLoader : MonoBehaviour
	{
		private static AssetBundleLoader loader;

		private Queue<Action> requests = new Queue<Action>( );

		/// <summary>
		/// The bundle's text; empty when the bundle is missing.
		/// </summary>
		public static void Queue( string path, Action<string> callback )
		{
			Enqueue( path, delegate( AssetBundle bundle ) {
				TextAsset text = bundle != null ? bundle.LoadAsset<TextAsset>( path ) : null;
				callback( text != null ? text.text : string.Empty );
			} );
		}

		/// <summary>
		/// The bundle's texture, decoded from its bytes when isBytes; null when the bundle is missing.
		/// </summary>
		public static void Queue( string path, Action<Texture> callback, bool isBytes )
		{
			Enqueue( path, delegate( AssetBundle bundle ) {
				Texture2D texture = null;
				if( bundle != null && isBytes )
				{
					texture = new Texture2D( 0, 0, TextureFormat.ARGB32, false );
					texture.LoadImage( bundle.LoadAsset<TextAsset>( path ).bytes );
				}
				else if( bundle != null )
				{
					texture = bundle.LoadAsset<Texture2D>( path );
				}
				callback( texture );
			} );
		}

		/// <summary>
		/// The bundle's atlas; null when the bundle is missing.
		/// </summary>
		public static void Queue( string path, Action<UIAtlas> callback )
		{
			Enqueue( path, delegate( AssetBundle bundle ) {
				callback( bundle != null ? bundle.LoadAsset<UIAtlas>( path ) : null );
			} );
		}

		private static void Enqueue( string path, Action<AssetBundle> load )
		{
			if( loader == null )
			{
				loader = new GameObject( "AssetBundleLoader" ).AddComponent<AssetBundleLoader>( );
			}
			loader.requests.Enqueue( delegate( ) {
				AssetBundle bundle = AssetBundle.LoadFromFile( ResourceManager.AbsoluteResourceRootPath + "/" + path + ".unity3d" );
				load( bundle );
				if( bundle != null )
				{
					bundle.Unload( false );
				}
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
