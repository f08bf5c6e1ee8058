/*
 * Tests layers built from the Setting's layer list, and how their depths, children and visibility
 * behave. StartWithLayers adds JSON entries to the Setting, initializes the engine and maps each
 * layer name to its live Layer; the other tests use the default scene. Depths are traced within a
 * group, under a plain layer and under a combination layer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Engine = ScenarioEngine.ScenarioEngine;

namespace ScenarioEngine.Tests
{
	public class LayerTests
	{
		/// <summary>
		/// ToDictionary throws if two layers share a name; the background file holds only the text
		/// png.
		/// </summary>
		private static Dictionary<string, Layer> StartWithLayers( string layers )
		{
			Scene.Load( ", \"_layer\": [ " + layers + " ]" );
			Scene.Write( "common/image/bg.png", "png" );
			Scene.Initialize( "Japanese" );
			return Setting.layer.ToDictionary( item => item.name, item => LayerManager.GetLayer( item.name ) );
		}

		[Fact]
		public void MakesTheLayersOfTheSettings( )
		{
			Dictionary<string, Layer> layers = StartWithLayers( "{ \"name\": \"Background\", \"group\": \"bg\", \"image\": \"bg.png\" },"
				+ " { \"name\": \"Cursor\", \"type\": 4, \"group\": \"ui\", \"x\": 10, \"y\": -20, \"z\": 40, \"isActive\": false, \"cursorPrefabName\": \"PageCursor\" },"
				+ " { \"name\": \"Face\", \"type\": 6, \"image\": \"none.png\" }" );

			// Text and Name follow the listed layers, and every layer hangs under the root layer,
			// which itself hangs under the engine.
			Assert.Equal( new[] { "Background", "Cursor", "Face", "Text", "Name" }, layers.Keys );
			Assert.All( layers.Values, layer => Assert.Same( LayerManager.GetRootLayer( ).transform, layer.transform.parent ) );
			Assert.Same( Engine.instance.transform, LayerManager.GetRootLayer( ).transform.parent );

			// Background gives no type, yet it becomes a CombinationLayer holding its pooled
			// bg.png texture at 1280 × 720.
			CombinationLayer background = Assert.IsType<CombinationLayer>( layers["Background"] );
			Assert.Equal( Setting.LayerType.Combination, background.GetLayerType( ) );
			Assert.Equal( "bg", background.Group );
			Assert.NotNull( background.uitex.mainTexture );
			Assert.Same( ResourcePoolManager.GetTexture( "bg.png" ), background.uitex.mainTexture );
			Assert.Equal( "bg.png", background.textureName );
			Assert.Equal( new[] { 1280, 720 }, new[] { background.uitex.width, background.uitex.height } );
			// Face names a file that was never written, so it has no texture.
			Assert.Null( ( ( CombinationLayer )layers["Face"] ).uitex.mainTexture );
			Assert.True( ResourcePoolManager.RegistTexture( "none.png", new Texture2D( 0, 0 ) ) );

			// Type 4 yields a CursorLayer whose z of 40 is also its depth.
			CursorLayer cursor = Assert.IsType<CursorLayer>( layers["Cursor"] );
			Assert.Equal( Setting.LayerType.PageCursor, cursor.GetLayerType( ) );
			Assert.Equal( "PageCursor", cursor.prefabName );
			Assert.Equal( new Vector3( 10f, -20f, 40f ), cursor.vec3 );
			Assert.Equal( 40, cursor.depth );
			Assert.False( cursor.gameObject.activeSelf );

			ContinuousTextLayer text = Assert.IsType<ContinuousTextLayer>( layers["Text"] );
			Assert.Equal( new Vector3( 240f, -460f, 20f ), text.vec3 );
			Assert.Equal( 20, text.depth );
			Assert.Equal( 800, text.maxWidth );
			Assert.Equal( 220, text.maxHeight );
			Assert.Same( text, LayerManager.GetCurrentTextLayer<TextLayer>( ) );
			Assert.Equal( Setting.LayerType.Normal, layers["Name"].GetLayerType( ) );
			Assert.True( layers["Name"].gameObject.activeSelf );
		}

		[Fact]
		public void OrdersDepthsWithinTheGroup( )
		{
			// D is in another group, so it keeps depth 5 through every reorder of A, B and C.
			Dictionary<string, Layer> layers = StartWithLayers( "{ \"name\": \"A\", \"group\": \"g\", \"z\": 0 }, { \"name\": \"B\", \"group\": \"g\", \"z\": 10 },"
				+ " { \"name\": \"C\", \"group\": \"g\", \"z\": 20 }, { \"name\": \"D\", \"group\": \"other\", \"z\": 5 }" );
			Layer a = layers["A"];
			System.Func<int[]> depths = ( ) => new[] { layers["A"].depth, layers["B"].depth, layers["C"].depth, layers["D"].depth };

			// SetForeground lifts A to the group's top depth, 20, and shifts B and C down to 0 and
			// 10.
			a.SetForeground( );
			Assert.Equal( new[] { 20, 0, 10, 5 }, depths( ) );
			a.SetBackmost( );
			Assert.Equal( new[] { 0, 10, 20, 5 }, depths( ) );
			// SetFront swaps A with the next one up, B, so A takes 10; SetRear then swaps them
			// back.
			a.SetFront( );
			Assert.Equal( new[] { 10, 0, 20, 5 }, depths( ) );
			a.SetRear( );
			Assert.Equal( new[] { 0, 10, 20, 5 }, depths( ) );
			// SetDepthSort(2) gives A 22 and C 11 while B keeps 0, unlike the swaps above.
			a.SetDepthSort( 2 );
			Assert.Equal( new[] { 22, 0, 11, 5 }, depths( ) );
		}

		[Fact]
		public void NumbersChildWidgetsAndShowsWithALoadedTexture( )
		{
			Scene.Start( );
			Layer layer = Layer.CreateLayer<Layer>( );
			UITexture first = NGUITools.AddWidget<UITexture>( layer.gameObject );
			UITexture second = NGUITools.AddWidget<UITexture>( layer.gameObject );
			// Setting a layer's depth renumbers its widgets in order from that depth: 5, then 6.
			layer.depth = 5;
			Assert.Equal( new[] { 5, 6 }, new[] { first.depth, second.depth } );
			Assert.Equal( 3, layer.GetDepthRange( ) );

			// IsShow needs a widget with a texture, and zero alpha on that widget or on the layer
			// hides it again.
			Assert.False( layer.IsShow( ) );
			second.mainTexture = new Texture2D( 0, 0 );
			Assert.True( layer.IsShow( ) );
			second.alpha = 0f;
			Assert.False( layer.IsShow( ) );
			second.alpha = 1f;
			layer.alpha = 0f;
			Assert.False( layer.IsShow( ) );
		}

		[Fact]
		public void NumbersACombinationLayerAndItsChildrenApart( )
		{
			CombinationLayer face = ( CombinationLayer )StartWithLayers( "{ \"name\": \"Face\", \"type\": 6, \"z\": 30 }" )["Face"];
			face.AddNewChild( "eyes" );
			face.AddNewChild( "mouth" );
			// The layer's own texture takes z, 30, and each added child takes the next depth.
			Assert.Equal( new[] { 30, 31, 32 }, new[] { face.uitex.depth, face.GetChildTexture( "eyes" ).depth, face.GetChildTexture( "mouth" ).depth } );
			CombinationLayer eyes = face.GetChild( "eyes" );
			eyes.AddNewChild( "pupil" );
			Assert.True( eyes.GetChildTexture( "pupil" ).depth > eyes.uitex.depth );

			// After a depth change and a new child, the first widget found is at 40 and no two
			// widgets share a depth.
			face.depth = 40;
			face.AddNewChild( "brow" );
			int[] depths = face.GetComponentsInChildren<UIWidget>( ).Select( widget => widget.depth ).ToArray( );
			Assert.Equal( 40, depths[0] );
			Assert.Equal( depths.Length, depths.Distinct( ).Count( ) );
		}

		[Fact]
		public void CombinesNamedChildren( )
		{
			Scene.Start( );
			CombinationLayer layer = ( CombinationLayer )LayerManager.GetLayer( "Background" );
			layer.AddNewChild( "a" );
			layer.AddNewChild( "b", new Vector2( 10f, -20f ) );
			// Adding a again keeps two children and leaves a at depth 1.
			layer.AddNewChild( "a", new Vector2( 1f, 1f ) );
			Assert.Equal( 2, layer.childCount );
			Assert.Equal( new[] { 1, 2 }, new[] { layer.GetChildTexture( "a" ).depth, layer.GetChildTexture( "b" ).depth } );
			Assert.Equal( new Vector2( 10f, -20f ), layer.GetChild( "b" ).vec2 );
			layer.SetChildPosition( "a", new Vector2( 5f, 5f ) );
			Assert.Equal( new Vector2( 5f, 5f ), layer.GetChild( "a" ).vec2 );
			Assert.Equal( 3, layer.GetDepthRange( ) );

			// The layer counts as shown only while some child has a texture and is not hidden.
			Assert.False( layer.IsShow( ) );
			Texture texture = new Texture2D( 0, 0 );
			layer.GetChild( "b" ).SetTexture( "b.png", texture );
			Assert.Same( texture, layer.GetChildTexture( "b" ).mainTexture );
			Assert.True( layer.IsShow( ) );
			layer.HideChild( "b" );
			Assert.False( layer.IsShow( ) );
			layer.ShowChild( "b" );
			Assert.True( layer.IsShow( ) );
		}

		[Fact]
		public void DetachesAndRemovesAllChildren( )
		{
			Scene.Start( );
			Layer detached = Layer.CreateLayer<Layer>( );
			Layer removed = Layer.CreateLayer<Layer>( );
			for( int i = 0; i < 3; i++ )
			{
				detached.AddChild( Layer.CreateLayer<Layer>( ) );
				removed.AddChild( Layer.CreateLayer<Layer>( ) );
			}
			// Detaching empties the transform at once, while removed children stay until a frame
			// has run.
			detached.DetachAllChildren( true );
			removed.RemoveAllChildren( );
			Assert.Equal( 0, detached.trans.childCount );
			Assert.Equal( 3, removed.trans.childCount );
			Scene.Frames( 1 );
			Assert.Equal( 0, removed.trans.childCount );
		}
	}
}
