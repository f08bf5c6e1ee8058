// The host: does the Unity player's part for the engine, as a loaded scene would, and the game's
// few calls; it prints each page as laid out on the text layer.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using ScenarioEngine;
using UnityEngine;
using Engine = ScenarioEngine.ScenarioEngine;

namespace Example
{
	/// <summary>
	/// Prints each error of the engine.
	/// </summary>
	public class PrintingExceptionListener : ExceptionListener
	{
		public static int errors;

		public override void OnException( ScenarioEngineException e )
		{
			Console.WriteLine( "error: " + e.Message );
			errors++;
		}
	}

	public static class Program
	{
		private const int MAX_FRAMES = 10000;

		/// <summary>
		/// The one optional argument is the language: Japanese when none.
		/// </summary>
		public static int Main( string[] args )
		{
			// The player runs in its own folder, where the data lies.
			Directory.SetCurrentDirectory( AppContext.BaseDirectory );
			JsonElement scene = JsonDocument.Parse( File.ReadAllText( "scene.json" ) ).RootElement;

			Setting setting = new GameObject( "Setting" ).AddComponent<Setting>( );
			JsonUtility.FromJsonOverwrite( scene.GetProperty( "Setting" ).GetRawText( ), setting );
			GameObject engineObject = new GameObject( "ScenarioEngine" );
			engineObject.AddComponent<PrintingExceptionListener>( );
			Engine engine = engineObject.AddComponent<Engine>( );
			JsonUtility.FromJsonOverwrite( scene.GetProperty( "ScenarioEngine" ).GetRawText( ), engine );

			engine.Language = args.Length > 0 ? args[0] : SystemLanguage.Japanese.ToString( );
			engine.Initialize( "example", string.Empty, delegate( ) {
				engine.StartEngine( new Parser( ) );
			} );

			int printed = 0;
			for( int frame = 0; frame < MAX_FRAMES && PrintingExceptionListener.errors == 0 && !( engine.hasStarted && engine.actor.isFinished ); frame++ )
			{
				Player.RunFrame( 1f / Setting.fps );
				// A page has been revealed when it is marked read.
				if( SaveData.IsRead( ResourceManager.GetFirstScriptFilename( ), printed ) )
				{
					PrintPage( LayerManager.GetCurrentTextLayer<TextLayer>( ) );
					printed++;
				}
			}
			return PrintingExceptionListener.errors == 0 && engine.actor.isFinished ? 0 : 1;
		}

		/// <summary>
		/// One output line per line of characters, left to right, and a blank line after the page.
		/// </summary>
		private static void PrintPage( TextLayer layer )
		{
			var lines = layer.characters.Where( c => c.chara != TextLayer.LINE_BREAK ).GroupBy( c => c.y ).OrderByDescending( line => line.Key );
			foreach( var line in lines )
			{
				Console.WriteLine( string.Concat( line.OrderBy( c => c.x ).Select( c => c.chara ) ) );
			}
			Console.WriteLine( );
		}
	}
}
