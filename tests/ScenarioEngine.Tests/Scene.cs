using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;
using Engine = ScenarioEngine.ScenarioEngine;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace ScenarioEngine.Tests
{
	public class RecordingExceptionListener : ExceptionListener
	{
		public List<string> messages = new List<string>( );

		public override void OnException( ScenarioEngineException e )
		{
			this.messages.Add( e.Message );
		}
	}

	public class SaveFinishedRecorder : SaveFinishedListener
	{
	}

	/// <summary>
	/// Runs an action once, in the next frame's updates.
	/// </summary>
	public class FrameAction : MonoBehaviour
	{
		public Action action;

		private void Update( )
		{
			Action run = this.action;
			this.action = null;
			if( run != null )
			{
				run( );
			}
		}
	}

	/// <summary>
	/// Starts each test on a fresh scene built as the host builds it, with its files in a fresh folder.
	/// </summary>
	public static class Scene
	{
		public static string folder;

		public static RecordingExceptionListener listener;

		/// <summary>
		/// The Setting and the engine with their inspector values; more adds to the Setting's.
		/// </summary>
		public static Engine Load( string more = "" )
		{
			Player.UnloadScene( );
			StateController.istextShake = StateController.istextFearfade = StateController.istextOutline = false;
			Application.targetFrameRate = -1;
			if( folder != null )
			{
				Directory.Delete( folder, true );
			}
			folder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath( ), "ScenarioEngineTests", Guid.NewGuid( ).ToString( ) ) ).FullName;
			Write( "pathlist.json", "{ \"basePath\": " + JsonSerializer.Serialize( folder + "/" ) + ", \"scriptPath\": \"scenario/\", \"imagePath\": \"image/\", \"soundPath\": \"sound/\","
				+ " \"utilPath\": \"utility/\", \"glyphInfoFilename\": \"glyph.txt\", \"firstScriptFilename\": \"first.txt\" }" );

			Setting setting = new GameObject( "Setting" ).AddComponent<Setting>( );
			JsonUtility.FromJsonOverwrite( "{ \"_fps\": 30, \"_historyLength\": 10, \"_effectwidth\": 1280, \"_effectheight\": 720,"
				+ " \"_text\": { \"_dynamicFont\": [ { \"language\": \"Japanese\" } ] },"
				+ " \"_textSet\": [ { \"name\": \"def\", \"textLayer\": \"Text\", \"nameLayer\": \"Name\" } ],"
				+ " \"_windowPath\": { \"pathList\": " + JsonSerializer.Serialize( folder + "/pathlist.json" ) + " }" + more + " }", setting );
			GameObject engineObject = new GameObject( "ScenarioEngine" );
			listener = engineObject.AddComponent<RecordingExceptionListener>( );
			engineObject.AddComponent<SaveFinishedRecorder>( );
			Engine engine = engineObject.AddComponent<Engine>( );
			JsonUtility.FromJsonOverwrite( "{ \"_history\": {} }", engine );
			return engine;
		}

		/// <summary>
		/// Load, then the engine initialized as the game does it.
		/// </summary>
		public static Engine Start( string more = "" )
		{
			Load( more );
			return Initialize( "Japanese" );
		}

		public static Engine Initialize( string language )
		{
			Engine engine = Engine.instance;
			engine.Language = language;
			engine.Initialize( "test", string.Empty, null );
			return engine;
		}

		/// <summary>
		/// The engine started on script as the game starts it, with the saved values in saveJson and
		/// more of the Setting's inspector values.
		/// </summary>
		public static Engine Run( string script, string saveJson = "", string more = "" )
		{
			Engine engine = Load( more );
			Write( "jp/scenario/first.txt", script );
			engine.Initialize( "test", saveJson, delegate( ) {
				engine.StartEngine( new Parser( ) );
			} );
			return engine;
		}

		/// <summary>
		/// Writes text to path under the folder and gives the full path.
		/// </summary>
		public static string Write( string path, string text )
		{
			string full = Path.Combine( folder, path );
			Directory.CreateDirectory( Path.GetDirectoryName( full ) );
			File.WriteAllText( full, text );
			return full;
		}

		public static void Frames( int count, float deltaTime = 1f / 30f )
		{
			for( int i = 0; i < count; i++ )
			{
				Player.RunFrame( deltaTime );
			}
		}

		public static List<Character> Chars( string text )
		{
			return text.Select( c => Character.Create( c.ToString( ), Setting.text.size, Setting.text.cellWidth, Setting.text.cellHeight, false, Color.white ) ).ToList( );
		}

		/// <summary>
		/// The shown characters of the layer, a string a line, top to bottom.
		/// </summary>
		public static List<string> Lines( TextLayer layer )
		{
			return layer.characters.Where( c => c.chara != TextLayer.LINE_BREAK && c.gameObject.activeSelf ).GroupBy( c => c.y )
				.OrderByDescending( line => line.Key ).Select( line => string.Concat( line.OrderBy( c => c.x ).Select( c => c.chara ) ) ).ToList( );
		}

		public static ContinuousTextLayer Text
		{
			get { return LayerManager.GetCurrentTextLayer<ContinuousTextLayer>( ); }
		}
	}
}
