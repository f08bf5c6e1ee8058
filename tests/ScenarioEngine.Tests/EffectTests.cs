/*
 * Drives frames by hand through Scene and checks layer state at known elapsed times. It covers
 * tweened moves and fades, and a two-layer scroll that swaps a texture and then destroys its
 * holder. It also covers a staggered strip fade-out run from a script, the same fade when it is
 * skipped, and the script colour names.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Col = ScenarioEngine.ScriptsParameter.Col;

namespace ScenarioEngine.Tests
{
	public class EffectTests
	{
		/// <summary>
		/// Four frames of this length make one second.
		/// </summary>
		private const float FRAME = 0.25f;

		[Fact]
		public void AnimatesALayersPositionAndAlpha( )
		{
			Scene.Start( );
			Layer layer = Layer.CreateLayer<Layer>( );
			int[] called = new int[3];
			// Both moves take 1 s after a 0.5 s delay and end at (100, -50); only the second one's
			// callback ever fires, so called[0] stays 0.
			layer.animator.Move( new Vector2( 0f, 0f ), new Vector2( 100f, -50f ), 1f, 0.5f, null, delegate( ) { called[0]++; } );
			layer.animator.Move( new Vector2( 100f, -50f ), 1f, 0.5f, null, delegate( ) { called[1]++; } );
			layer.animator.Fade( 1f, 0f, 0.5f, 0f, new AnimationCurve( ), delegate( ) { called[2]++; } );
			// At 0.25 s the 0.5 s fade from 1 to 0 is half done, so alpha is 0.5.
			Scene.Frames( 1, FRAME );
			Assert.Equal( 0.5f, layer.alpha );
			// At 1 s the move is 0.5 s into its 1 s run, so it is halfway to (100, -50); the fade
			// has ended and fired its callback.
			Scene.Frames( 3, FRAME );
			Assert.Equal( new Vector2( 50f, -25f ), layer.vec2 );
			Assert.Equal( 0f, layer.alpha );
			Assert.Equal( new[] { 0, 0, 1 }, called );
			Scene.Frames( 6, FRAME );
			Assert.Equal( new Vector2( 100f, -50f ), layer.vec2 );
			Assert.Equal( new[] { 0, 1, 1 }, called );
		}

		[Fact]
		public void ScrollsTwoLayersAndSwapsTheImage( )
		{
			Scene.Start( );
			GameObject holder = new GameObject( "Scroll" );
			GameObject scroller = new GameObject( "Scroller" );
			scroller.transform.parent = holder.transform;
			ScrollFadeBase scroll = scroller.AddComponent<ScrollFadeBase>( );
			Layer layer1 = Layer.CreateLayer<Layer>( );
			UITexture image = NGUITools.AddWidget<UITexture>( layer1.gameObject );
			Layer layer2 = Layer.CreateLayer<Layer>( );
			Texture texture = new Texture2D( 0, 0 );
			scroll.InitParameter( layer1.gameObject, layer2.gameObject, new Vector3( 0f, 720f, 0f ), new Vector3( 0f, 0f, 0f ), new Vector3( 0f, -720f, 0f ), 1f, texture );

			// At 0.75 s layer 2 trails layer 1 by exactly 720 and the image is not yet swapped.
			Scene.Frames( 3, FRAME );
			Assert.Equal( layer1.y + 720f, layer2.y );
			Assert.True( layer1.y < 0f );
			Assert.Null( image.mainTexture );
			Scene.Frames( 2, FRAME );
			Assert.Same( texture, image.mainTexture );
			Assert.Equal( new[] { 0f, 0f }, new[] { layer1.y, layer2.y } );
			Assert.False( holder == null );
			// Unity's == reports the destroyed holder as null one frame after the layers come to
			// rest.
			Scene.Frames( 1, FRAME );
			Assert.True( holder == null );
		}

		private static Transform Fade( )
		{
			// Single throws unless exactly one child of the root layer is named FadeOut.
			return LayerManager.GetRootLayer( ).GetChildren( ).Single( l => l.name == "FadeOut" ).trans;
		}

		[Theory]
		[InlineData( 1, 2f / 22f )]
		[InlineData( 9, 0.1f / 22f )]
		public void FadesOutInStripsFromTheTop( int speed, float stagger )
		{
			Scene.Run( "@fadeout red " + speed + "\nあ\n" );
			Scene.Frames( 1 );
			Transform fade = Fade( );
			Assert.Equal( 23, fade.childCount );
			for( int i = 0; i < fade.childCount; i++ )
			{
				Transform strip = fade.GetChild( i );
				Assert.Equal( -32f * i, strip.localPosition.y );
				Assert.Equal( 0f, strip.localScale.y );
				Assert.Equal( new Color( 1f, 0f, 0f, 1f ), strip.GetComponent<UISprite>( ).color );
				Assert.Equal( stagger * i, strip.GetComponent<TweenScale>( ).delay, 5 );
			}
			// The actor waits for the last strip's delay and its stretch.
			Scene.Frames( ( int )( 32f * stagger * 30f ) - 1 );
			// For speed 1 the wait is (int)87.27 − 1 = 86 frames of 1/30 s with no text yet; for
			// speed 9 it is 3 frames.
			Assert.Empty( Scene.Lines( Scene.Text ) );
			Scene.Frames( 6 );
			Assert.Equal( new[] { "あ" }, Scene.Lines( Scene.Text ) );
		}

		[Fact]
		public void ShowsASkippedFadeAtOnceWithoutWaiting( )
		{
			// With this saved value the strips are at full scale after one frame, and the text
			// follows without the stagger wait.
			Scene.Run( "@fadeout black 1\nあ\n", "{ \"test.read.first.txt.0\": true }" );
			Scene.Frames( 1 );
			Transform fade = Fade( );
			Assert.All( Enumerable.Range( 0, fade.childCount ), i => Assert.Equal( 1f, fade.GetChild( i ).localScale.y ) );
			Scene.Frames( 2 );
			Assert.Equal( new[] { "あ" }, Scene.Lines( Scene.Text ) );
		}

		[Fact]
		public void NamesTheScriptsColours( )
		{
			ScriptsParameter sp = new ScriptsParameter( );
			// Unknown names such as purple fall back to Col.non, the same as the name non.
			Assert.Equal( new[] { Col.white, Col.black, Col.red, Col.blue, Col.yellow, Col.non, Col.non },
				new[] { "white", "black", "red", "blue", "yellow", "non", "purple" }.Select( sp.getColFromName ) );
			Assert.Equal( new Color( 0f, 0f, 1f, 1f ), sp.GetColor( Col.blue ) );
			Assert.Equal( new Color( 1f, 1f, 0f, 1f ), sp.GetColor( Col.yellow ) );
			Assert.Equal( new Color( 0f, 0f, 0f, 0f ), sp.GetColor( Col.non ) );
		}
	}
}
