using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Engine = ScenarioEngine.ScenarioEngine;

namespace ScenarioEngine.Tests
{
	public class LayerTests
	{
		private static Dictionary<string, Layer> StartWithLayers( string layers )
		{
			Scene.Start( ", \"_layer\": [ " + layers + " ]" );
			return Setting.layer.ToDictionary( item => item.name, item => LayerManager.GetLayer( item.name ) );
		}

		[Fact]
		public void MakesTheLayersOfTheSettings( )
		{
			string image = Path.Combine( AppContext.BaseDirectory, "bg.png" );
			File.WriteAllText( image, "png" );
			Dictionary<string, Layer> layers = StartWithLayers( "{ \"name\": \"Background\", \"group\": \"bg\", \"image\": \"" + image + "\" },"
				+ " { \"name\": \"Cursor\", \"type\": 4, \"group\": \"ui\", \"x\": 10, \"y\": -20, \"z\": 40, \"isActive\": false, \"cursorPrefabName\": \"PageCursor\" }" );

			Assert.Equal( new[] { "Background", "Cursor", "Text", "Name" }, layers.Keys );
			Assert.All( layers.Values, layer => Assert.Same( LayerManager.GetRootLayer( ).transform, layer.transform.parent ) );
			Assert.Same( Engine.instance.transform, LayerManager.GetRootLayer( ).transform.parent );

			CombinationLayer background = Assert.IsType<CombinationLayer>( layers["Background"] );
			Assert.Equal( Setting.LayerType.Combination, background.GetLayerType( ) );
			Assert.Equal( "bg", background.Group );
			Assert.NotNull( background.uitex.mainTexture );
			Assert.Same( ResourcePoolManager.GetTexture( image ), background.uitex.mainTexture );
			Assert.Equal( image, background.textureName );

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
			Dictionary<string, Layer> layers = StartWithLayers( "{ \"name\": \"A\", \"group\": \"g\", \"z\": 0 }, { \"name\": \"B\", \"group\": \"g\", \"z\": 10 },"
				+ " { \"name\": \"C\", \"group\": \"g\", \"z\": 20 }, { \"name\": \"D\", \"group\": \"other\", \"z\": 5 }" );
			Layer a = layers["A"];
			System.Func<int[]> depths = ( ) => new[] { layers["A"].depth, layers["B"].depth, layers["C"].depth, layers["D"].depth };

			a.SetForeground( );
			Assert.Equal( new[] { 20, 0, 10, 5 }, depths( ) );
			a.SetBackmost( );
			Assert.Equal( new[] { 0, 10, 20, 5 }, depths( ) );
			a.SetFront( );
			Assert.Equal( new[] { 10, 0, 20, 5 }, depths( ) );
			a.SetRear( );
			Assert.Equal( new[] { 0, 10, 20, 5 }, depths( ) );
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
			layer.depth = 5;
			Assert.Equal( new[] { 6, 7 }, new[] { first.depth, second.depth } );
			Assert.Equal( 3, layer.GetDepthRange( ) );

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
		public void CombinesNamedChildren( )
		{
			Scene.Start( );
			CombinationLayer layer = ( CombinationLayer )LayerManager.GetLayer( "Background" );
			layer.AddNewChild( "a" );
			layer.AddNewChild( "b", new Vector2( 10f, -20f ) );
			layer.AddNewChild( "a", new Vector2( 1f, 1f ) );
			Assert.Equal( 2, layer.childCount );
			Assert.Equal( new[] { 1, 2 }, new[] { layer.GetChildTexture( "a" ).depth, layer.GetChildTexture( "b" ).depth } );
			Assert.Equal( new Vector2( 10f, -20f ), layer.GetChild( "b" ).vec2 );
			layer.SetChildPosition( "a", new Vector2( 5f, 5f ) );
			Assert.Equal( new Vector2( 5f, 5f ), layer.GetChild( "a" ).vec2 );
			Assert.Equal( 3, layer.GetDepthRange( ) );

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
			detached.DetachAllChildren( true );
			removed.RemoveAllChildren( );
			Assert.Equal( 0, detached.trans.childCount );
			Assert.Equal( 3, removed.trans.childCount );
			Scene.Frames( 1 );
			Assert.Equal( 0, removed.trans.childCount );
		}
	}
}
