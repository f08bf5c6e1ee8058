/*
 * Covers loading settings and resources. The tests check the shipped settings file, clamping of
 * the text line count, and reading of glyph info. They then check that fonts and glyphs survive
 * when the text setting is made again, and script, texture and sound loading from each data
 * location. The download root, the remembered start page, the fixed data file names and the
 * name-keyed texture pool are tested last. The resource tests write real files: Resources under
 * AppContext.BaseDirectory, the absolute resource root, and streaming assets. The download root is
 * kept in PlayerPrefs under ROOT_KEY, so it outlives Scene.Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Engine = ScenarioEngine.ScenarioEngine;

namespace ScenarioEngine.Tests
{
	public class ResourceTests
	{
		/// <summary>
		/// The PlayerPrefs key that holds the chosen download root.
		/// </summary>
		private const string ROOT_KEY = "scenarioengine.resourcemanager.AbsoluteResourceRootPath";

		[Fact]
		public void MergesTheShippedSettings( )
		{
			// The shipped settings place the text layer at (240, -460, 20) with a size of 800 by
			// 220. They give 20 lines, a 40 by 44 cell and a font size of 36.
			Scene.Start( );
			Assert.Equal( Setting.Orientation.Landscape, Setting.orientation );
			Assert.Equal( new[] { 1280, 720, 1280, 720 }, new[] { Setting.width, Setting.height, Setting.imageWidth, Setting.scriptHeight } );
			Assert.Equal( new[] { "Background", "Text", "Name" }, Setting.layer.Select( l => l.name ) );
			Setting.Layer text = Setting.layer[1];
			Assert.Equal( Setting.LayerType.Text, text.type );
			Assert.Equal( new[] { 240f, -460f, 20f }, new[] { text.x, text.y, text.z } );
			Assert.Equal( new[] { 800, 220 }, new[] { text.width, text.height } );
			Assert.Equal( 1280, Setting.layer[0].width );
			Assert.Equal( 20, Setting.text.numOfLine );
			Assert.Equal( 0.04f, Setting.text.interval );
			Assert.Equal( new[] { 40f, 44f }, new[] { Setting.text.cellWidth, Setting.text.cellHeight } );
			Assert.Equal( 36, Setting.text.size );

			// LayerSort takes effect on the next Setting.Initialize, which reverses the layer
			// order seen here.
			Setting.instance.LayerSort( );
			Setting.Initialize( );
			Assert.Equal( new[] { "Name", "Text", "Background" }, Setting.layer.Select( l => l.name ) );
		}

		[Theory]
		[InlineData( 10, 16, 30, 50f, 55f )]
		[InlineData( 30, 25, 20, 32f, 45.1f )]
		public void ClampsTheLineCountOfTheTextSetting( int line, int numOfLine, int size, float cellWidth, float cellHeight )
		{
			Scene.Start( );
			// Line counts are kept between limits: a request for 10 lines becomes 16 and a request
			// for 30 becomes 25. The expected cell widths match the 800-wide text layer divided by
			// those counts, 800 / 16 = 50 and 800 / 25 = 32. Cell height is compared to 3 decimal
			// places.
			Setting.InitializeTextSetting( line );
			Assert.Equal( size, Setting.text.size );
			Assert.Equal( cellWidth, Setting.text.cellWidth );
			Assert.Equal( cellHeight, Setting.text.cellHeight, 3 );
			Assert.Equal( numOfLine, Setting.text.numOfLine );
		}

		[Theory]
		[InlineData( "Japanese", 1f )]
		[InlineData( "English", 0.5f )]
		public void KeepsTheFontsAndGlyphsWhenTheTextSettingIsMadeAgain( string language, float width )
		{
			Engine engine = Scene.Load( );
			// Every character is made after the text setting is made again.
			Setting.text.reserveCount = 0;
			Font font = new Font( );
			( ( Setting.Text.Language[] )typeof( Setting.Text ).GetField( "_dynamicFont", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( Setting.text ) )[0].dynamicFont = font;
			Scene.Write( language == "English" ? "en/scenario/first.txt" : "jp/scenario/first.txt", "iii\n" );
			Scene.Write( "en/utility/glyph.txt", "i, 0.5, 0\n" );
			engine.Language = language;
			engine.Initialize( "test", string.Empty, delegate( ) {
				// The text setting is made again inside the Initialize callback, before
				// StartEngine. The test then expects the font and the English glyph widths to
				// still be in use.
				Setting.InitializeTextSetting( 20 );
				engine.StartEngine( new Parser( ) );
			} );
			Scene.Frames( 30 );

			Assert.Empty( Scene.listener.messages );
			List<Character> characters = Scene.Text.characters;
			Assert.Equal( 3, characters.Count );
			Assert.All( characters, c => Assert.Same( font, c.uiLabel.trueTypeFont ) );
			// Only English reads glyph.txt. So in English "i" advances by half a cell (width 0.5),
			// while in Japanese it advances by a full cell.
			Assert.Equal( characters[0].cellWidth * width, characters[1].x - characters[0].x );
		}

		[Fact]
		public void ReadsTheGlyphInfo( )
		{
			Scene.Load( );
			// The glyph file allows "//" comment lines, trailing comments and blank lines. "canma"
			// and "space" name "," and " ". Name and value pairs come after the width and offset,
			// and an offset of "x" is read as 0.
			Scene.Write( "en/utility/glyph.txt", "// glyph, width, offset, pairs\ni, 0.5, 0.1\ncanma, 0.4, 0 // after a glyph\n\nspace, 0.6, 0\no, 1, x, 2, T, -0.2, V, -0.1\n" );
			Scene.Initialize( "English" );
			Assert.True( Setting.LoadGlyphInfo( ) );
			Dictionary<string, Setting.Text.GlyphInfo> glyphs = Setting.text.glyphInfo;
			Assert.Equal( new[] { "i", ",", " ", "o" }, glyphs.Keys );
			Assert.Equal( new[] { 0.5f, 0.1f }, new[] { glyphs["i"].width, glyphs["i"].offset } );
			Assert.Equal( 0.4f, glyphs[","].width );
			Assert.Equal( new[] { 1f, 0f, -0.2f, -0.1f }, new[] { glyphs["o"].width, glyphs["o"].offset, glyphs["o"].pairKerning["T"], glyphs["o"].pairKerning["V"] } );

			// After a fresh Scene.Start there is no glyph file, so LoadGlyphInfo returns false and
			// the glyph table is empty.
			Scene.Start( );
			Assert.False( Setting.LoadGlyphInfo( ) );
			Assert.Empty( Setting.text.glyphInfo );
		}

		[Fact]
		public void LoadsFromTheLocalDiskByThePathList( )
		{
			Scene.Load( );
			// With pathlist.json present, each file is looked up under basePath. Scripts and
			// utility files come from the language folder, "en" here. Images and sounds come from
			// "common", and an image is also found in the language folder.
			Scene.Write( "pathlist.json", "{ \"basePath\": \"" + Scene.folder + "/\", \"scriptPath\": \"scenario/\", \"imagePath\": \"image/\", \"soundPath\": \"sound/\","
				+ " \"utilPath\": \"utility/\", \"defineFilename\": \"define.txt\", \"topScriptFilename\": \"top.txt\", \"firstScriptFilename\": \"story.txt\" }" );
			Scene.Write( "en/scenario/story.txt", "line\r\nnext" );
			Scene.Write( "en/utility/define.txt", "a\\b" );
			Scene.Write( "en/utility/top.txt", "top" );
			Scene.Write( "common/image/bg.png", "png" );
			Scene.Write( "common/sound/se.wav", "wav" );
			Scene.Initialize( "English" );

			Assert.Equal( "story.txt", ResourceManager.GetFirstScriptFilename( ) );
			// GetDefine turns a backslash into a slash, and LoadScript turns CRLF into LF. Loading
			// from local disk is immediate: the script is returned and the callback has already
			// run.
			Assert.Equal( new[] { "a/b", "top" }, new[] { ResourceManager.GetDefine( ), ResourceManager.GetTopScript( ) } );
			string loaded = null;
			Assert.Equal( "line\nnext", ResourceManager.LoadScript( "story.txt", delegate( string text ) { loaded = text; } ) );
			Assert.Equal( "line\nnext", loaded );
			Texture texture = null;
			ResourceManager.LoadTextureQueue( "bg.png", delegate( Texture t ) { texture = t; } );
			// Loaded textures use FilterMode.Point.
			Assert.Equal( FilterMode.Point, texture.filterMode );
			Scene.Write( "en/image/face.png", "png" );
			ResourceManager.LoadTextureQueue( "face.png", delegate( Texture t ) { texture = t; } );
			Assert.NotNull( texture );
			Assert.Equal( "se", ResourceManager.LoadSound( "se.wav" ).name );
			Assert.Null( ResourceManager.LoadSound( "none.wav" ) );

			// A missing script returns an empty string, and "File Not Found!" is written to
			// TextVRAM followed by the full path that was tried.
			Assert.Equal( string.Empty, ResourceManager.LoadScript( "none.txt", null ) );
			Assert.Equal( new[] { "File Not Found!", Scene.folder + "/en/scenario/none.txt" }, TextVRAM.lines.Skip( TextVRAM.lines.Count - 2 ) );
		}

		[Fact]
		public void LoadsFromResourcesAndThroughTheQueues( )
		{
			string resource = Path.Combine( AppContext.BaseDirectory, "Resources", "test", "jp", "scenario", "first.txt" );
			Directory.CreateDirectory( Path.GetDirectoryName( resource ) );
			File.WriteAllText( resource, "resource" );
			string image = Path.Combine( AppContext.BaseDirectory, "Resources", "test", "jp", "image", "face.png" );
			Directory.CreateDirectory( Path.GetDirectoryName( image ) );
			File.WriteAllText( image, "png" );
			// Location 1 reads from a Resources folder under the base path, following the language
			// folder layout.
			Scene.Start( ", \"_location\": 1, \"_phoneResourcePath\": { \"basePath\": \"test/\", \"scriptDir\": \"scenario/\", \"imageDir\": \"image/\", \"firstScriptFilename\": \"first.txt\" }" );
			Assert.Equal( "resource", ResourceManager.LoadScript( ResourceManager.GetFirstScriptFilename( ), null ) );
			Texture texture = null;
			ResourceManager.LoadTextureQueue( "face.png", delegate( Texture t ) { texture = t; } );
			Assert.NotNull( texture );

			string sound = Path.Combine( AppContext.BaseDirectory, "Resources", "test", "common", "voice", "se.wav" );
			Directory.CreateDirectory( Path.GetDirectoryName( sound ) );
			File.WriteAllText( sound, "wav" );
			// Location 3 looks for sounds under Resources common/voice and for scripts in .unity3d
			// files under the absolute resource root. Script loads there are queued.
			Scene.Start( ", \"_location\": 3, \"_phoneDownloadPath\": { \"basePath\": \"test/\", \"scriptDir\": \"scenario/\", \"soundDir\": \"voice/\" }" );
			Scene.Frames( 3 );
			Assert.Equal( "se", ResourceManager.LoadSound( "se.wav" ).name );
			string bundles = ResourceManager.AbsoluteResourceRootPath + "/test/jp/scenario/";
			Directory.CreateDirectory( bundles );
			File.WriteAllText( bundles + "first.unity3d", "bundled" );
			Loads( "bundled" );

			// Location 5 reads scripts from streaming assets and queues them as well.
			Scene.Start( ", \"_location\": 5, \"_streamingAssetsPath\": { \"basePath\": \"test/\", \"scriptDir\": \"scenario/\" }" );
			Scene.Frames( 3 );
			string streamed = Application.streamingAssetsPath + "/test/jp/scenario/";
			Directory.CreateDirectory( streamed );
			File.WriteAllText( streamed + "first.txt", "streamed" );
			Loads( "streamed" );
		}

		/// <summary>
		/// Two queued loads finish one a frame, in the order queued.
		/// </summary>
		private static void Loads( string text )
		{
			List<string> loaded = new List<string>( );
			// The second load names a missing file, so its callback receives an empty string.
			ResourceManager.LoadScript( "first.txt", loaded.Add );
			ResourceManager.LoadScript( "none.txt", loaded.Add );
			Assert.Empty( loaded );
			Scene.Frames( 1 );
			Assert.Equal( new[] { text }, loaded );
			Scene.Frames( 1 );
			Assert.Equal( new[] { text, string.Empty }, loaded );
		}

		[Fact]
		public void ChoosesTheDownloadRootAndTheStartPage( )
		{
			Scene.Start( );
			// EXTERNAL maps to persistentDataPath. SHARED_EXTERNAL is refused and leaves the root
			// unchanged.
			Assert.True( ResourceManager.SetAbsoluteResourceRootPathStorageType( ResourceManager.STORAGE_TYPE_EXTERNAL ) );
			Assert.Equal( Application.persistentDataPath, ResourceManager.AbsoluteResourceRootPath );
			Assert.False( ResourceManager.SetAbsoluteResourceRootPathStorageType( ResourceManager.STORAGE_TYPE_SHARED_EXTERNAL ) );
			Assert.Equal( Application.persistentDataPath, ResourceManager.AbsoluteResourceRootPath );
			string folder = Scene.folder;
			// Any folder path is accepted as the root and is still in effect after Scene.Start.
			Assert.True( ResourceManager.SetAbsoluteResourceRootPathStorageType( folder ) );
			Scene.Start( );
			Assert.Equal( folder, ResourceManager.AbsoluteResourceRootPath );
			Assert.True( ResourceManager.SetAbsoluteResourceRootPathStorageType( ResourceManager.STORAGE_TYPE_CACHE ) );
			Assert.Equal( Application.temporaryCachePath, ResourceManager.AbsoluteResourceRootPath );
			// PlayerPrefs keeps the storage type name, not the resolved path.
			Assert.Equal( ResourceManager.STORAGE_TYPE_CACHE, PlayerPrefs.GetString( ROOT_KEY ) );

			Assert.False( ResourceManager.HasPage( ) );
			// The start page is stored per data location. Under PhoneDownload, SetPage(5) leaves
			// HasPage false and GetPage 0, and switching back to PhoneResource still gives 3.
			ResourceManager.SetPage( 3 );
			Assert.True( ResourceManager.HasPage( ) );
			Assert.Equal( 3, ResourceManager.GetPage( ) );
			Setting.location = Setting.DataLocation.PhoneDownload;
			ResourceManager.SetPage( 5 );
			Assert.False( ResourceManager.HasPage( ) );
			Assert.Equal( 0, ResourceManager.GetPage( ) );
			Setting.location = Setting.DataLocation.PhoneResource;
			Assert.Equal( 3, ResourceManager.GetPage( ) );

			// The number is inserted into the fixed file name patterns, as in chapter3_flow.txt
			// and flowchart2titleatlas.
			Assert.Equal( "chapter3_flow.txt", ResourceManager.GetFlowchartFilename( 3 ) );
			Assert.Equal( "flowchart2titleatlas", ResourceManager.GetFlowchartTitleFilename( 2 ) );
			Assert.Equal( "ending_list.txt", ResourceManager.GetEndlistFilename( ) );
		}

		[Fact]
		public void PoolsTexturesByName( )
		{
			Scene.Start( );
			Texture a = new Texture2D( 0, 0 ), b = new Texture2D( 0, 0 ), c = new Texture2D( 0, 0 );
			// A name can be registered only once. A texture with no name is refused unless a name
			// has been reserved for it.
			Assert.True( ResourcePoolManager.RegistTexture( "a", a ) );
			Assert.False( ResourcePoolManager.RegistTexture( "a", b ) );
			Assert.False( ResourcePoolManager.RegistTexture( b ) );
			// Only one reservation may be pending at a time, so "other" is refused while "b" is
			// waiting. Registering without a name then uses "b".
			Assert.True( ResourcePoolManager.SetReservName( "b" ) );
			Assert.False( ResourcePoolManager.SetReservName( "other" ) );
			Assert.True( ResourcePoolManager.RegistTexture( b ) );
			Assert.True( ResourcePoolManager.RegistTexture( "c", c ) );
			Assert.Same( b, ResourcePoolManager.GetTexture( "b" ) );
			// A reserved name already pooled is refused, and the reservation ends.
			Assert.True( ResourcePoolManager.SetReservName( "c" ) );
			Assert.False( ResourcePoolManager.RegistTexture( new Texture2D( 0, 0 ) ) );
			Assert.True( ResourcePoolManager.SetReservName( "e" ) );

			// Destroying by name succeeds once. Destroying by object also removes the name from
			// the pool. The texture itself reads as null only after a frame has passed.
			Assert.True( ResourcePoolManager.DestroyTexture( "a" ) );
			Assert.False( ResourcePoolManager.DestroyTexture( "a" ) );
			Assert.True( ResourcePoolManager.DestroyTexture( b ) );
			Assert.Null( ResourcePoolManager.GetTexture( "b" ) );
			Scene.Frames( 1 );
			Assert.True( a == null );

			ResourcePoolManager.RegistTexture( "d", new Texture2D( 0, 0 ) );
			// Clear removes every pooled texture except the names it is given.
			ResourcePoolManager.Clear( new[] { "c" } );
			Assert.Same( c, ResourcePoolManager.GetTexture( "c" ) );
			Assert.Null( ResourcePoolManager.GetTexture( "d" ) );
		}
	}
}
