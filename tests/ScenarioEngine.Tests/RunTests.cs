/*
 * Runs whole scenarios through the engine and checks the result, frame by frame or after a fixed
 * number of frames. The checks cover page-by-page display, history, fades and error reporting, the
 * start page from the path list, pages already read, and the history limit. Destroying the engine
 * is tested last. Errors are collected by Scene.listener, and the read marks are read back through
 * SaveData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Engine = ScenarioEngine.ScenarioEngine;

namespace ScenarioEngine.Tests
{
	public class RunTests
	{
		/// <summary>
		/// A blank line ends a page. The script has two pages, and the fade-out command comes
		/// before "かき".
		/// </summary>
		private const string SCRIPT = "あいう\nえお\n\n@fadeout black 0\nかき\n";

		[Fact]
		public void RunsTheScenarioPageByPage( )
		{
			Engine engine = Scene.Load( );
			Scene.Write( "jp/scenario/first.txt", SCRIPT );
			int loaded = 0;
			engine.SetLoadingFinishCallback( delegate( ) { loaded++; } );
			engine.Initialize( "test", string.Empty, delegate( ) {
				engine.StartEngine( new Parser( ) );
			} );

			List<string> shown = new List<string>( );
			// The loop stops after 300 frames even if the run never finishes. Only changes in the
			// visible lines are recorded, with rows joined by "/".
			for( int i = 0; i < 300 && !engine.actor.isFinished; i++ )
			{
				Scene.Frames( 1 );
				string lines = string.Join( "/", Scene.Lines( Scene.Text ) );
				if( lines.Length > 0 && ( shown.Count == 0 || shown.Last( ) != lines ) )
				{
					shown.Add( lines );
				}
			}

			// Characters appear one at a time. A page break clears the text, so "か" starts fresh,
			// and each page becomes one history entry with its lines joined by "\n".
			Assert.Equal( new[] { "あ", "あい", "あいう", "あいう/え", "あいう/えお", "か", "かき" }, shown );
			Assert.Equal( 2, engine.history.Count );
			Assert.Equal( "あいう\nえお", engine.history[0] );
			Assert.Equal( "かき", engine.history[1] );
			Transform fade = LayerManager.GetRootLayer( ).GetChildren( ).Single( l => l.name == "FadeOut" ).transform;
			// The fade-out layer ends up with 23 children, each at a y scale of 1.
			Assert.Equal( 23, fade.childCount );
			for( int i = 0; i < fade.childCount; i++ )
			{
				Assert.Equal( 1f, fade.GetChild( i ).localScale.y );
			}
			Assert.Equal( 1, loaded );
			Assert.Empty( Scene.listener.messages );
			Assert.Same( engine.GetComponent<SaveFinishedRecorder>( ), Engine.saveFinishedListener );
		}

		[Fact]
		public void ErrorsGoToTheListenerAndStopTheRun( )
		{
			Engine engine = Scene.Load( );
			Scene.Write( "jp/scenario/first.txt", SCRIPT );
			// StartEngine before Initialize reports "you must initialize ScenarioEngine!" and
			// nothing is shown. That message is the only one, and no text appears even after the
			// Initialize callback.
			engine.StartEngine( new Parser( ) );
			engine.Initialize( "test", string.Empty, delegate( ) {
				engine.StartEngine( new Parser( ) );
			} );
			Scene.Frames( 30 );
			Assert.Equal( new[] { "you must initialize ScenarioEngine!" }, Scene.listener.messages );
			Assert.Empty( Scene.Lines( Scene.Text ) );

			engine = Scene.Start( );
			engine.StartEngine( null );
			Assert.Equal( new[] { "Parser is null" }, Scene.listener.messages );

			// Both a fade-in and a fade-out with a missing duration report one error, and the text
			// after the command is never shown.
			foreach( string command in new[] { "@fadein black 0", "@fadeout black" } )
			{
				Scene.Run( command + "\nあ\n" );
				Scene.Frames( 30 );
				Assert.Single( Scene.listener.messages );
				Assert.Empty( Scene.Lines( Scene.Text ) );
			}
		}

		[Fact]
		public void StartsAtThePathListsPage( )
		{
			Engine engine = Scene.Load( );
			// firstScriptPage 1 skips the first page. Only "い" is shown and added to the history.
			Scene.Write( "pathlist.json", "{ \"basePath\": \"" + Scene.folder + "/\", \"scriptPath\": \"scenario/\", \"firstScriptFilename\": \"first.txt\", \"firstScriptPage\": 1 }" );
			Scene.Write( "jp/scenario/first.txt", "あ\n\nい\n" );
			engine.Initialize( "test", string.Empty, delegate( ) {
				engine.StartEngine( new Parser( ) );
			} );
			Scene.Frames( 30 );
			Assert.True( engine.actor.isFinished );
			Assert.Equal( "い", engine.history[0] );
			Assert.Equal( 1, engine.history.Count );
		}

		[Fact]
		public void ShowsAPageAlreadyReadAtOnceAndSavesThePagesRun( )
		{
			// Page 0 is marked read in the save data, so it appears whole within 2 frames. The
			// next page, not yet read, is revealed one character at a time.
			Scene.Run( "あいう\n\nえおか\n", "{ \"test.read.first.txt.0\": true }" );
			Scene.Frames( 2 );
			Assert.Equal( new[] { "あいう" }, Scene.Lines( Scene.Text ) );
			Scene.Frames( 4 );
			Assert.Equal( new[] { "え" }, Scene.Lines( Scene.Text ) );

			Engine engine = Scene.Run( "あいう\n\nえおか\n" );
			Scene.Frames( 60 );
			Assert.True( engine.actor.isFinished );
			// After a run from empty save data, each page that was shown is recorded under the key
			// test.read.first.txt.N.
			Assert.Equal( "{\"test.read.first.txt.0\":true,\"test.read.first.txt.1\":true}", SaveData.ToJson( ) );
		}

		[Fact]
		public void KeepsTheLastPagesInTheHistory( )
		{
			// With _historyLength 2, only the last two of the three pages are kept.
			Engine engine = Scene.Run( "あ\n\nい\n\nう\n", string.Empty, ", \"_historyLength\": 2" );
			Scene.Frames( 60 );
			Assert.True( engine.actor.isFinished );
			Assert.Equal( new[] { "い", "う" }, new[] { engine.history[0], engine.history[1] } );
			Assert.Equal( 2, engine.history.Count );
		}

		[Fact]
		public void DestroyingTheEngineRunsItsDestroyHandlersOnce( )
		{
			Engine engine = Scene.Start( );
			int destroyed = 0;
			engine.onDestroy += delegate( ) { destroyed++; };
			ResourcePoolManager.RegistTexture( "pooled", new Texture2D( 0, 0 ) );
			// Destroying the engine's GameObject runs onDestroy exactly once and empties the
			// texture pool.
			Object.Destroy( engine.gameObject );
			Scene.Frames( 2 );
			Assert.Equal( 1, destroyed );
			Assert.Null( ResourcePoolManager.GetTexture( "pooled" ) );
		}
	}
}
