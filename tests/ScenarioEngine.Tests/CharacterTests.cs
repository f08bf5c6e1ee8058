/*
 * Checks the Character component against its object pool and its settings. One test follows a
 * character from pool creation through release and pool teardown, including the reset of its
 * decorations. The others cover background and underline sprites, the half-width share of a cell
 * for alphanumerics, proportional glyph width with pair kerning, and the single off-screen font
 * map. Each test calls Scene.Start or Scene.Load first, so no state carries over between them.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Engine = ScenarioEngine.ScenarioEngine;

namespace ScenarioEngine.Tests
{
	public class CharacterTests
	{
		private static readonly Color RED = new Color( 1f, 0f, 0f, 1f );

		private static Transform Child( string name )
		{
			// Finds a root-level layer by name, using Single so that a missing or duplicated name
			// fails the test. It returns that layer's transform.
			return LayerManager.GetRootLayer( ).GetChildren( ).Single( l => l.name == name ).trans;
		}

		[Fact]
		public void CreatesFromThePoolAndReleasesBackToIt( )
		{
			// The pool is filled when the scene starts: 100 inactive characters under
			// PoolOfCharacter. Create hands out the first child before any other.
			Scene.Start( );
			Transform pool = Child( "PoolOfCharacter" );
			Assert.Equal( 100, pool.childCount );
			Transform first = pool.GetChild( 0 );

			Character ch = Character.Create( "あ", 36, 40f, 44f, true, RED );
			Assert.Same( first, ch.trans );
			// The fifth argument true yields FontStyle.Bold. The character comes back active,
			// while its background and underline sprites stay hidden.
			Assert.Equal( new object[] { "あ", 36, FontStyle.Bold, RED, true }, new object[] { ch.uiLabel.text, ch.uiLabel.fontSize, ch.uiLabel.fontStyle, ch.color, ch.gameObject.activeSelf } );
			Assert.False( ch.backgroundSprite.gameObject.activeSelf );
			Assert.False( ch.underlineSprite.gameObject.activeSelf );

			ch.vec3 = new Vector3( 5f, 6f, 7f );
			ch.depth = 9;
			ch.background = RED;
			ch.underline = RED;
			ch.underlineWidth = 6;
			// Release undoes every change set just above. Position goes to zero, depth goes to 0
			// with the underline at -1 and the background at -2, the decorations return to their
			// defaults and are hidden, and the character is reparented to the pool.
			ch.Release( );
			Assert.Equal( new Vector3( 0f, 0f, 0f ), ch.vec3 );
			Assert.Equal( new[] { 0, -1, -2 }, new[] { ch.depth, ch.underlineSprite.depth, ch.backgroundSprite.depth } );
			Assert.Equal( Character.DEFAULT_UNDERLINE_WIDTH, ch.underlineWidth );
			Assert.Equal( new[] { Character.DEFAULT_BACKGROUND, Character.DEFAULT_UNDERLINE }, new[] { ch.background, ch.underline } );
			Assert.False( ch.backgroundSprite.gameObject.activeSelf );
			Assert.False( ch.underlineSprite.gameObject.activeSelf );
			Assert.Same( pool, ch.trans.parent );

			// Terminate destroys the pool, and Unity only reports the destroyed object as null
			// after a frame has passed. The next Create builds a fresh pool, so it no longer
			// returns the old first child.
			Character.Terminate( );
			Scene.Frames( 1 );
			Assert.True( pool == null );
			Assert.NotSame( first, Character.Create( "い", 36, 40f, 44f, false, RED ).trans );

			// Create accepts exactly one character; both an empty string and a two-character
			// string throw.
			Assert.Throws<ScenarioEngineException>( ( ) => Character.Create( "", 36, 40f, 44f, false, RED ) );
			Assert.Throws<ScenarioEngineException>( ( ) => Character.Create( "あい", 36, 40f, 44f, false, RED ) );
		}

		[Fact]
		public void DecoratesWithBackgroundAndUnderline( )
		{
			Scene.Start( );
			Character ch = Character.Create( "あ", 36, 40f, 44f, false, Color.white );
			// Setting a background or underline colour shows the matching sprite and tints it with
			// that colour.
			ch.background = RED;
			Assert.True( ch.backgroundSprite.gameObject.activeSelf );
			Assert.Equal( RED, ch.backgroundSprite.color );
			ch.underline = RED;
			Assert.True( ch.underlineSprite.gameObject.activeSelf );
			Assert.Equal( RED, ch.underlineSprite.color );

			// Setting underlineWidth to 6 sets the sprite height to 6 and raises the sprite by 2
			// from where it was.
			float y = ch.underlineSprite.transform.localPosition.y;
			ch.underlineWidth = 6;
			Assert.Equal( 6, ch.underlineSprite.height );
			Assert.Equal( y + 2f, ch.underlineSprite.transform.localPosition.y );
		}

		[Fact]
		public void GivesHalfWidthAlphanumericsTheSettingsShareOfACell( )
		{
			Scene.Start( );
			// With a cell width of 40, the half-width "a" gets 20 while "あ" keeps the full 40.
			Assert.Equal( new[] { 20f, 40f }, Scene.Chars( "aあ" ).Select( c => c.cellWidth ) );
			// The share is read when LayerManager.Initalize runs, so a share of 0.25 gives 40 *
			// 0.25 = 10. Turning the half-size flag off gives "a" the full 40 cell.
			Setting.text.isAlphanumericHalfSize = 0.25f;
			LayerManager.Initalize( );
			Assert.Equal( 10f, Scene.Chars( "a" )[0].cellWidth );
			Setting.text.isAlphanumericHalf = false;
			LayerManager.Initalize( );
			Assert.Equal( 40f, Scene.Chars( "a" )[0].cellWidth );
		}

		[Fact]
		public void SetsUpAProportionalGlyphWithKerning( )
		{
			Engine engine = Scene.Start( );
			// The glyph has width 0.5, offset 0.2, and a pair kerning of -0.4 when it follows "T".
			Setting.Text.GlyphInfo glyph = new Setting.Text.GlyphInfo( 0.5f, 0.2f );
			glyph.pairKerning["T"] = -0.4f;
			Setting.text.glyphInfo["o"] = glyph;
			Character ch = Scene.Chars( "o" )[0];

			// Proportional mode is still off here, so the glyph info is ignored. The width stays
			// at the half cell of 20 and no kerning is applied.
			ch.SetupProportionalFont( "T" );
			Assert.Equal( new[] { 20f, 0f }, new[] { ch.proportionalWidth, ch.kerningWidth } );

			// With proportional mode on, "o" is 10 wide and its label sits at x 7. After "T", the
			// kerning of -4 is taken off the width: 10 - 4 = 6. After "V", which has no pair
			// entry, the width is back to 10.
			engine.actor.SetProportionalFont( true );
			ch.SetupProportionalFont( null );
			Assert.Equal( new[] { 10f, 0f }, new[] { ch.proportionalWidth, ch.kerningWidth } );
			Assert.Equal( 7f, ch.uiLabel.transform.localPosition.x );
			ch.SetupProportionalFont( "T" );
			Assert.Equal( new[] { 6f, -4f }, new[] { ch.proportionalWidth, ch.kerningWidth } );
			ch.SetupProportionalFont( "V" );
			Assert.Equal( 10f, ch.proportionalWidth );
			// A justifying gap widens the underline but leaves it a line.
			ch.SetupKerning( 4f );
			// The underline's x scale becomes 7 and its y scale stays 1, while the background's x
			// scale becomes 7 with a y scale of 22.
			Assert.Equal( new Vector3( 7f, 1f, 1f ), ch.underlineSprite.transform.localScale );
			Assert.Equal( new Vector3( 7f, 22f, 1f ), ch.backgroundSprite.transform.localScale );
		}

		[Fact]
		public void KeepsOneFontmapOffScreen( )
		{
			// Scene.Load only builds the engine. That lets a font map be requested before
			// Initialize, and it shows that a map made before initialising does not survive.
			Scene.Load( );
			Character.CreateFontmap( 24, "あいう" );
			Scene.Initialize( "Japanese" );
			Character.CreateFontmap( 28, "か" );
			Character.CreateFontmap( 30, "えお" );
			// Only one font map exists, parked at y -2000. It holds the last request, "えお" at size
			// 30, as a top-left pivoted label that resizes freely.
			Layer fontMap = LayerManager.GetRootLayer( ).GetChildren( ).Single( l => l.name == "FontMap" );
			Assert.Equal( -2000f, fontMap.y );
			Character ch = fontMap.trans.GetChild( 0 ).GetComponent<Character>( );
			Assert.Equal( new object[] { "えお", 30, 30, UILabel.Overflow.ResizeFreely, UIWidget.Pivot.TopLeft }, new object[] { ch.uiLabel.text, ch.size, ch.uiLabel.fontSize, ch.uiLabel.overflowMethod, ch.uiLabel.pivot } );
		}
	}
}
