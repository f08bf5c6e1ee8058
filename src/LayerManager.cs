using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// The root layer under the engine and the layers made from Setting.layer.
	/// </summary>
	public static class LayerManager
	{
		private static Layer root;

		private static List<Layer> layers = new List<Layer>( );

		/// <summary>
		/// Drops the layers of an earlier run, then makes the root and, in order, one layer per
		/// Setting.layer entry under it. The text settings go to the character pool.
		/// </summary>
		public static void Initalize( )
		{
			Character.Terminate( );
			if( root != null )
			{
				Layer.Destroy( root );
			}
			layers.Clear( );

			root = Layer.CreateLayer<Layer>( "Root" );
			root.transform.parent = Singleton<ScenarioEngine>.instance.transform;

			Character.alphanumeric = Setting.text.alphanumeric;
			Character.isAlphanumericHalf = Setting.text.isAlphanumericHalf;
			Character.isAlphanumericHalfSize = Setting.text.isAlphanumericHalfSize;
			Character.Reserve( Setting.text.reserveCount );

			foreach( Setting.Layer item in Setting.layer )
			{
				Layer layer = CreateLayer( item );
				layer.SetLayerType( item.type );
				layer.SetGroup( item.group );
				root.AddChild( layer );
				layer.vec3 = new Vector3( item.x, item.y, item.z );
				layer.depth = ( int )item.z;
				if( !item.isActive )
				{
					layer.Deactivate( );
				}
				layers.Add( layer );
			}
		}

		/// <summary>
		/// Loads the image of each image layer, once ResourceManager knows the image folders.
		/// </summary>
		public static void LoadImages( )
		{
			for( int i = 0; i < layers.Count; i++ )
			{
				CombinationLayer combination = layers[i] as CombinationLayer;
				string image = Setting.layer[i].image;
				if( combination != null && !string.IsNullOrEmpty( image ) )
				{
					ResourceManager.LoadTextureQueue( image, delegate( Texture texture ) {
						if( texture != null )
						{
							ResourcePoolManager.RegistTexture( image, texture );
							combination.SetTexture( image, texture );
						}
					} );
				}
			}
		}

		private static Layer CreateLayer( Setting.Layer item )
		{
			switch( item.type )
			{
			case Setting.LayerType.Texture:
			case Setting.LayerType.TextureList:
			case Setting.LayerType.Combination:
				// CombinationLayer.AddNewChild と同じくUITextureの上に作る
				GameObject gameObject = new GameObject( item.name );
				UITexture texture = gameObject.AddComponent<UITexture>( );
				texture.pivot = UIWidget.Pivot.TopLeft;
				texture.width = item.width;
				texture.height = item.height;
				texture.material = new Material( texture.shader );
				return gameObject.AddComponent<CombinationLayer>( );
			case Setting.LayerType.Text:
				ContinuousTextLayer text = Layer.CreateLayer<ContinuousTextLayer>( item.name );
				text.Initialize( item.width, item.height );
				return text;
			case Setting.LayerType.LineCursor:
			case Setting.LayerType.PageCursor:
				CursorLayer cursor = Layer.CreateLayer<CursorLayer>( item.name );
				cursor.prefabName = item.cursorPrefabName;
				return cursor;
			default:
				return Layer.CreateLayer<Layer>( item.name );
			}
		}

		public static Layer GetRootLayer( )
		{
			return root;
		}

		public static List<Layer> GetLayersInGroup( string group )
		{
			return layers.FindAll( layer => layer.Group == group );
		}

		public static Layer GetLayer( string name )
		{
			return layers.Find( layer => layer.name == name );
		}

		/// <summary>
		/// The layer named by the textLayer of the current text set.
		/// </summary>
		public static T GetCurrentTextLayer<T>( ) where T : Layer
		{
			return GetLayer( Setting.textSet[Setting.DEFAULT_KEY].textLayer ) as T;
		}
	}
}
