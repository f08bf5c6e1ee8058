/*
 * Checks the line layout of TextLayer. For Japanese, 20 full-width cells fit on an 800-wide line,
 * and the tests cover the line-break rules for punctuation and brackets. They also check line
 * stepping and base positions, rect measurement without adding text, clearing to the pool, and
 * outlines. For proportional English they check word wrapping, ragged versus justified line ends,
 * kept spaces, and shaking from the justified positions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace ScenarioEngine.Tests
{
	public class TextLayerTests
	{
		/// <summary>
		/// Exactly one full line: 20 cells of 40 on the 800-wide layer.
		/// </summary>
		private static readonly string LINE = new string( 'あ', 20 );

		[Theory]
		[InlineData( "あああああ", "あああああ" )]
		[InlineData( "あああああいいいいいうううううえええええおお", "あああああいいいいいうううううえええええ/おお" )]
		[InlineData( "あああああいいいいいうううううえええええ。お", "あああああいいいいいうううううえええええ。/お" )]
		[InlineData( "あああああいいいいいうううううえええええ。」", "あああああいいいいいうううううええええ/え。」" )]
		[InlineData( "あああああいいいいいうううううええええ「お", "あああああいいいいいうううううええええ/「お" )]
		[InlineData( "あい\nう", "あい/う" )]
		public void LaysJapaneseOutByTheLineBreakRules( string text, string lines )
		{
			Scene.Start( );
			Scene.Text.AppendLeft( Scene.Chars( text ) );
			Assert.Equal( lines.Split( '/' ), Scene.Lines( Scene.Text ) );
		}

		[Fact]
		public void StartsLinesBelowTheLastAndAtANewBase( )
		{
			Scene.Start( );
			TextLayer layer = Scene.Text;
			layer.AppendLeft( Scene.Chars( LINE + "い" ) );
			layer.NextLine( );
			layer.NextLine( );
			layer.AppendLeft( Scene.Chars( "う" ) );
			// Rows are one 44 cell height apart. The two NextLine calls after the wrapped "い"
			// leave "う" just one row lower, at -88.
			Assert.Equal( new[] { 0f, -44f, -88f }, layer.characters.Select( c => c.y ).Distinct( ) );

			layer.SetBase( -40f, -200f );
			layer.NextLine( );
			layer.NextLine( );
			layer.AppendLeft( Scene.Chars( "え" ) );
			Assert.Equal( new Vector2( -40f, -200f ), layer.characters.Last( ).vec2 );
			// The absolute base is converted into layer coordinates: 400 - 240 = 160 and -760 -
			// (-460) = -300, using the text layer's position.
			layer.SetAbsoluteBase( 400f, -760f );
			layer.AppendLeft( Scene.Chars( "おか" ) );
			Assert.Equal( new Vector2( 160f, -300f ), layer.characters[layer.characters.Count - 2].vec2 );
			layer.NextLine( );
			layer.NextLine( );
			layer.AppendLeft( Scene.Chars( "き" ) );
			Assert.Equal( new Vector2( 160f, -344f ), layer.characters.Last( ).vec2 );
		}

		[Fact]
		public void ClearsMeasuresAndOutlines( )
		{
			Scene.Start( );
			TextLayer layer = Scene.Text;
			layer.AppendLeft( Scene.Chars( "あい" ) );
			// CalculateRect measures without adding anything. Twenty-one characters give a full
			// width of 800 and two rows, -88 high, while the layer still holds only "あい".
			Rect rect = layer.CalculateRect( Scene.Chars( LINE + "う" ) );
			Assert.Equal( new[] { 800f, -88f }, new[] { rect.width, rect.height } );
			Assert.Equal( new[] { "あい" }, Scene.Lines( layer ) );
			Assert.Equal( 2, layer.trans.childCount );

			Character released = layer.characters[0];
			layer.Clear( );
			Assert.Empty( layer.characters );
			// Clear returns characters to PoolOfCharacter.
			Assert.Equal( "PoolOfCharacter", released.trans.parent.name );

			StateController.istextOutline = true;
			StateController.textOutlineColor = new Color( 1f, 0f, 0f, 1f );
			// The outline is applied when a character is appended, so turning it off affects only
			// characters added later.
			layer.AppendLeft( Scene.Chars( "え" ) );
			UILabel label = layer.characters[0].uiLabel;
			Assert.Equal( UILabel.Effect.Outline8, label.effectStyle );
			Assert.Equal( StateController.textOutlineColor, label.effectColor );
			StateController.istextOutline = false;
			layer.AppendLeft( Scene.Chars( "お" ) );
			Assert.Equal( UILabel.Effect.None, layer.characters[1].uiLabel.effectStyle );
		}

		[Theory]
		[InlineData( Setting.Text.InterdictionType.RaguGumi, 780f )]
		[InlineData( Setting.Text.InterdictionType.Justification, 800f )]
		public void WrapsEnglishAtWholeWords( Setting.Text.InterdictionType type, float end )
		{
			Scene.Start( ).actor.SetProportionalFont( true );
			Setting.text.interdictionType = type;
			TextLayer layer = Scene.Text;
			// Eight "abcd " words fill 40 half cells. "efgh" wraps as a whole word, and the
			// trailing space stays on the first line.
			layer.AppendLeft( Scene.Chars( string.Concat( Enumerable.Repeat( "abcd ", 8 ) ) + "efgh" ) );
			Assert.Equal( new[] { string.Concat( Enumerable.Repeat( "abcd ", 8 ) ), "efgh" }, Scene.Lines( layer ) );
			// Index 38 is the last "d". RaguGumi ends it at 39 * 20 = 780, and Justification
			// stretches it to 800.
			Character last = layer.characters[38];
			Assert.Equal( end, last.x + last.proportionalWidth, 3 );
		}

		[Fact]
		public void KeepsLeadingSpacesAndATrailingBreakOfEnglish( )
		{
			Scene.Start( ).actor.SetProportionalFont( true );
			TextLayer layer = Scene.Text;
			layer.AppendLeft( Scene.Chars( "   ab\n" ) );
			layer.AppendLeft( Scene.Chars( "cd" ) );
			// Leading spaces are kept, and the trailing newline makes the next append start a new
			// line.
			Assert.Equal( new[] { "   ab", "cd" }, Scene.Lines( layer ) );
		}

		[Fact]
		public void JustifiesALineEndingInAKernedGlyphToTheWidthAndShakesItFromThere( )
		{
			Scene.Start( ).actor.SetProportionalFont( true );
			Setting.text.interdictionType = Setting.Text.InterdictionType.Justification;
			Setting.text.glyphInfo["o"] = new Setting.Text.GlyphInfo( 1f, 0f );
			Setting.text.glyphInfo["o"].pairKerning["T"] = -0.25f;
			TextLayer layer = Scene.Text;
			layer.AppendLeft( Scene.Chars( string.Concat( Enumerable.Repeat( "abcd ", 7 ) ) + "To efghijkl" ) );
			Assert.Equal( new[] { string.Concat( Enumerable.Repeat( "abcd ", 7 ) ) + "To ", "efghijkl" }, Scene.Lines( layer ) );
			// Index 36 is the "o" of "To". Kerned against "T", it is still placed so that its cell
			// ends exactly at 800 after justification.
			Character o = layer.characters[36];
			Assert.Equal( 800f, o.x + o.cellWidth, 3 );

			float[] laidOut = layer.characters.Select( c => c.x ).ToArray( );
			StateController.istextShake = true;
			StateController.textShakeWidth = 5f;
			Scene.Frames( 2 );
			// Shaking offsets each character by 0 to 5 from its justified position.
			Assert.All( layer.characters.Select( ( c, i ) => c.x - laidOut[i] ), shift => Assert.InRange( shift, 0f, 5f ) );
		}
	}
}
