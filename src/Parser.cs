using System.Collections.Generic;

namespace ScenarioEngine
{
	/// <summary>
	/// Reads a scenario script. A blank line ends a page; a line that starts with @ is a command, its
	/// name and its space-separated arguments; any other line is a line of text.
	/// </summary>
	public class Parser
	{
		public const string COMMAND_PREFIX = "@";

		public const string FADEOUT = "fadeout";

		// コマンド名と引数の数
		private static readonly Dictionary<string, int> commands = new Dictionary<string, int>( ) {
			{ FADEOUT, 2 },
		};

		private List<List<string>> pages = new List<List<string>>( );

		public int pageCount
		{
			get { return this.pages.Count; }
		}

		public void Parse( string script )
		{
			this.pages.Clear( );
			List<string> page = new List<string>( );
			foreach( string line in ( script + "\n" ).Replace( "\r\n", "\n" ).Split( '\n' ) )
			{
				if( line.Trim( ).Length > 0 )
				{
					page.Add( line );
				}
				else if( page.Count > 0 )
				{
					this.pages.Add( page );
					page = new List<string>( );
				}
			}
		}

		public List<string> GetPage( int index )
		{
			return this.pages[index];
		}

		public static bool IsCommand( string line )
		{
			return line.StartsWith( COMMAND_PREFIX );
		}

		/// <summary>
		/// The command's name and then its arguments; an unknown name or a missing argument throws.
		/// </summary>
		public static string[] ParseCommand( string line )
		{
			string[] command = line.Substring( COMMAND_PREFIX.Length ).Split( new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries );
			int count;
			if( command.Length == 0 || !commands.TryGetValue( command[0], out count ) )
			{
				throw new ScenarioEngineException( "unknown command: " + line );
			}
			if( command.Length - 1 < count )
			{
				throw new ScenarioEngineException( "missing argument: " + line );
			}
			return command;
		}
	}
}
