using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// Runs the scenario a page at a time: its text revealed on the current text layer, its commands
	/// run, the page kept in the history and, with autosave, recorded as read.
	/// </summary>
	public class Actor
	{
		private bool proportionalFont;
		private bool hyphenationForWord;
		private Action loadingFinishCallback;

		private Parser parser;
		private string script;
		private bool autosave;
		private bool alreadyRead;

		private int page;
		// -1 はページ未開始
		private int lineIndex;
		private bool isSkip;
		private bool isRevealing;
		private float waitTime;

		/// <summary>
		/// The last page has run.
		/// </summary>
		public bool isFinished { get; private set; }

		public void SetProportionalFont( bool value )
		{
			this.proportionalFont = value;
		}

		public bool IsProportionalFont( )
		{
			return this.proportionalFont;
		}

		public void SetHyphenationForWord( bool value )
		{
			this.hyphenationForWord = value;
		}

		public bool IsHyphenationForWord( )
		{
			return this.hyphenationForWord;
		}

		public void SetLoadingFinishCallback( Action callback )
		{
			this.loadingFinishCallback = callback;
		}

		/// <summary>
		/// The actor waits this many seconds before its next step.
		/// </summary>
		public void StartWaitLoop( float seconds )
		{
			this.waitTime = seconds;
		}

		/// <summary>
		/// Loads the first script into p and starts at the path list's page, or at page 0.
		/// </summary>
		public void Start( Parser p, bool autosave, bool alreadyRead )
		{
			this.parser = null;
			this.autosave = autosave;
			this.alreadyRead = alreadyRead;
			this.lineIndex = -1;
			this.isRevealing = false;
			this.waitTime = 0f;
			this.isFinished = false;
			Application.targetFrameRate = Setting.fps;

			this.script = ResourceManager.GetFirstScriptFilename( );
			ResourceManager.LoadScript( this.script, delegate( string text ) {
				p.Parse( text );
				this.page = ResourceManager.HasPage( ) ? ResourceManager.GetPage( ) : 0;
				this.isFinished = this.page >= p.pageCount;
				this.parser = p;
				if( this.loadingFinishCallback != null )
				{
					this.loadingFinishCallback( );
				}
			} );
		}

		/// <summary>
		/// One step a frame, when not waiting: a fresh page, a command, the text up to the next
		/// command, or the end of the page.
		/// </summary>
		public void Update( )
		{
			if( this.parser == null || this.isFinished || this.isRevealing )
			{
				return;
			}
			if( this.waitTime > 0f )
			{
				this.waitTime -= Time.deltaTime;
				return;
			}

			ContinuousTextLayer textLayer = LayerManager.GetCurrentTextLayer<ContinuousTextLayer>( );
			List<string> lines = this.parser.GetPage( this.page );
			if( this.lineIndex < 0 )
			{
				textLayer.Clear( );
				this.isSkip = this.alreadyRead && SaveData.IsRead( this.script, this.page );
				this.lineIndex = 0;
			}

			if( this.lineIndex >= lines.Count )
			{
				this.FinishPage( lines );
			}
			else if( Parser.IsCommand( lines[this.lineIndex] ) )
			{
				this.Fadeout( Parser.ParseCommand( lines[this.lineIndex++] ) );
			}
			else
			{
				List<Character> characters = new List<Character>( );
				for( ; this.lineIndex < lines.Count && !Parser.IsCommand( lines[this.lineIndex] ); this.lineIndex++ )
				{
					string text = lines[this.lineIndex];
					if( textLayer.characters.Count > 0 || characters.Count > 0 )
					{
						text = TextLayer.LINE_BREAK + text;
					}
					foreach( char c in text )
					{
						characters.Add( Character.Create( c.ToString( ), Setting.text.size, Setting.text.cellWidth, Setting.text.cellHeight, false, Color.white ) );
					}
				}
				this.isRevealing = true;
				textLayer.AppendLeftContinuously( characters, Setting.text.interval, delegate( ) {
					this.isRevealing = false;
				} );
				textLayer.isSkip = this.isSkip;
			}
		}

		/// <summary>
		/// @fadeout &lt;colour&gt; &lt;speed&gt;: a FadeOut_op6 above all layers.
		/// </summary>
		private void Fadeout( string[] command )
		{
			int speed;
			if( !int.TryParse( command[2], out speed ) )
			{
				throw new ScenarioEngineException( "speed is not a number: " + command[2] );
			}
			Layer root = LayerManager.GetRootLayer( );
			int depth = 0;
			foreach( Layer layer in root.GetChildren( ) )
			{
				depth = Math.Max( depth, layer.depth + layer.GetDepthRange( ) );
			}
			FadeOut_op6 fade = Layer.CreateLayer<FadeOut_op6>( "FadeOut" );
			root.AddChild( fade );
			fade.depth = depth;
			fade.Begin( this, new ScriptsParameter( ).getColFromName( command[1] ), speed, this.isSkip );
		}

		private void FinishPage( List<string> lines )
		{
			History history = Singleton<ScenarioEngine>.instance.history;
			if( history != null )
			{
				history.Add( string.Join( TextLayer.LINE_BREAK, lines.FindAll( line => !Parser.IsCommand( line ) ) ) );
			}
			if( this.autosave )
			{
				SaveData.SetRead( this.script, this.page );
			}
			this.page++;
			this.lineIndex = -1;
			this.isFinished = this.page >= this.parser.pageCount;
		}
	}
}
