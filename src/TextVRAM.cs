using System.Collections.Generic;

namespace ScenarioEngine
{
	/// <summary>
	/// The engine's on-screen debug text.
	/// </summary>
	public static class TextVRAM
	{
		public static readonly List<string> lines = new List<string>( );

		public static void addText( string text )
		{
			lines.Add( text );
			Debugger.Log( text );
		}
	}
}
