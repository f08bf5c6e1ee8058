/*
 * Checks how ContinuousTextLayer reveals characters over time. Start sets the frame rate to 4 so
 * that one frame lasts exactly FRAME, 0.25 seconds. The tests then trace the reveal timing,
 * callbacks, and what happens on overlapping runs, skip and clear. They also cover the fear-fade
 * copies and shaking, which are switched on through StateController flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Engine = ScenarioEngine.ScenarioEngine;

namespace ScenarioEngine.Tests
{
	public class ContinuousTextLayerTests
	{
		private const float FRAME = 0.25f;

		private static ContinuousTextLayer Start( )
		{
			Scene.Start( );
			Application.targetFrameRate = 4;
			return Scene.Text;
		}

		[Fact]
		public void RevealsACharacterEachInterval( )
		{
			ContinuousTextLayer layer = Start( );
			List<string> added = new List<string>( );
			int finished = 0;
			// The run is started from inside a frame, through FrameAction. That frame itself still
			// shows nothing.
			Engine.instance.gameObject.AddComponent<FrameAction>( ).action = delegate( ) {
				layer.AppendLeftContinuously( Scene.Chars( "あいう" ), FRAME, delegate( ) { finished++; }, delegate( Character c, int i ) { added.Add( c.chara + i ); } );
			};
			Scene.Frames( 1, FRAME );
			Assert.Empty( Scene.Lines( layer ) );
			Assert.True( layer.isProcessing );
			Scene.Frames( 1, FRAME );
			Assert.Equal( new[] { "あ" }, Scene.Lines( layer ) );
			// A single long frame of 4 * FRAME reveals only one more character, so lost time is
			// not caught up. Two half-FRAME steps add up to one interval and reveal the third
			// character.
			Scene.Frames( 1, 4 * FRAME );
			Assert.Equal( new[] { "あい" }, Scene.Lines( layer ) );
			Scene.Frames( 1, FRAME / 2 );
			Assert.Equal( new[] { "あい" }, Scene.Lines( layer ) );
			Assert.Equal( 0, finished );
			Scene.Frames( 1, FRAME / 2 );
			Assert.Equal( new[] { "あいう" }, Scene.Lines( layer ) );
			Scene.Frames( 3, FRAME );
			// The per-character callback receives each character with its index (0, 1, 2). The
			// finish callback runs exactly once, after the last character.
			Assert.Equal( new[] { "あ0", "い1", "う2" }, added );
			Assert.Equal( 1, finished );
			Assert.False( layer.isProcessing );
		}

		[Fact]
		public void SkipsToTheEndAndFinishesAtOnceWhenNotStarted( )
		{
			ContinuousTextLayer layer = Start( );
			int[] finished = new int[3];
			layer.AppendLeftContinuously( Scene.Chars( "あいう" ), FRAME, delegate( ) { finished[0]++; } );
			Scene.Frames( 1, FRAME );
			// A second run started while one is in progress is not shown and finishes at once. An
			// empty list also finishes at once, so finished reads 0, 1, 1 and only "あ" is visible.
			layer.AppendLeftContinuously( Scene.Chars( "え" ), FRAME, delegate( ) { finished[1]++; } );
			layer.AppendLeftContinuously( new List<Character>( ), FRAME, delegate( ) { finished[2]++; } );
			Assert.Equal( new[] { 0, 1, 1 }, finished );
			Assert.Equal( new[] { "あ" }, Scene.Lines( layer ) );

			// Setting isSkip shows the rest of the run within one frame, fires its finish callback
			// and sets isSkip back to false.
			layer.isSkip = true;
			Scene.Frames( 1, FRAME );
			Assert.Equal( new[] { "あいう" }, Scene.Lines( layer ) );
			Assert.Equal( new[] { 1, 1, 1 }, finished );
			Assert.False( layer.isSkip );
		}

		[Fact]
		public void StartsANewRunAfterAClearInTheMiddleOfOne( )
		{
			ContinuousTextLayer layer = Start( );
			int finished = 0;
			List<Character> characters = Scene.Chars( "あいう" );
			layer.AppendLeftContinuously( characters, FRAME, null );
			Scene.Frames( 1, FRAME );
			// Clear stops the run, but it leaves the caller's list untouched: it still holds three
			// characters. A new run can then start and finishes after its two characters.
			layer.Clear( );
			Assert.Equal( 3, characters.Count );
			layer.AppendLeftContinuously( Scene.Chars( "えお" ), FRAME, delegate( ) { finished++; } );
			Assert.Equal( 0, finished );
			Scene.Frames( 4, FRAME );
			Assert.Equal( new[] { "えお" }, Scene.Lines( layer ) );
			Assert.Equal( 1, finished );
		}

		[Fact]
		public void LeavesAFadingCopyOfEachCharacterWithTheFearFade( )
		{
			ContinuousTextLayer layer = Start( );
			StateController.istextFearfade = true;
			layer.AppendLeftContinuously( Scene.Chars( "あ" ), FRAME, null );
			Scene.Frames( 1, FRAME );
			// With the fear fade on, each revealed character gets a copy named "Character" plus
			// FEAR_FADE_EFFECT_ADD_NAME and marked isCopyObject.
			Character copy = layer.GetComponentsInChildren<Character>( ).Single( c => c.name == "Character" + ContinuousTextLayer.FEAR_FADE_EFFECT_ADD_NAME );
			Assert.True( copy.isCopyObject );
			// Two frames after it appears, the copy has drifted to y -10 at alpha 0.5 while the
			// original stays at alpha 1. It still exists a frame later and is destroyed the frame
			// after that.
			Scene.Frames( 2, FRAME );
			Assert.Equal( -10f, copy.y );
			Assert.Equal( 0.5f, copy.GetComponentsInChildren<UILabel>( )[0].alpha );
			Assert.Equal( 1f, layer.characters[0].alpha );
			Scene.Frames( 1, FRAME );
			Assert.False( copy == null );
			Scene.Frames( 1, FRAME );
			Assert.True( copy == null );
		}

		[Fact]
		public void ShakesTheTextLayersCharactersButNotACopy( )
		{
			ContinuousTextLayer layer = Start( );
			StateController.istextShake = true;
			StateController.textShakeWidth = 5f;
			layer.AppendLeft( Scene.Chars( "あいう" ) );
			// The copy is added as a child of the layer but is not in the characters list.
			Character copy = Object.Instantiate( layer.characters[2] );
			copy.isCopyObject = true;
			layer.AddChild( copy );
			Scene.Frames( 3, FRAME );
			// Every listed character moves between 0 and 5 from its initial base on each axis, and
			// at least one moves in x. The copy stays at x 80, the third cell (2 * 40).
			Assert.All( layer.characters, c => Assert.InRange( c.x - c.initBaseX, 0f, 5f ) );
			Assert.All( layer.characters, c => Assert.InRange( c.y - c.initBaseY, 0f, 5f ) );
			Assert.Contains( layer.characters, c => c.x != c.initBaseX );
			Assert.Equal( new Vector2( 80f, 0f ), copy.vec2 );
		}
	}
}
