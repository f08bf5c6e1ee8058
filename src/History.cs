/*
 * Stores page texts oldest first; each Add trims from the front.
 */
using System.Collections.Generic;

namespace ScenarioEngine
{
	/// <summary>
	/// The backlog: the text of the last Setting.historyLength pages.
	/// </summary>
	[System.Serializable]
	public class History
	{
		private List<string> pages = new List<string>( );

		public int Count
		{
			get { return this.pages.Count; }
		}

		public string this[int index]
		{
			get { return this.pages[index]; }
		}

		public void Initialize( )
		{
			this.pages.Clear( );
		}

		public void Add( string page )
		{
			this.pages.Add( page );
			// Drops the oldest first: with historyLength 3, a fourth Add removes index 0; a length
			// of 0 leaves it empty.
			while( this.pages.Count > Setting.historyLength )
			{
				this.pages.RemoveAt( 0 );
			}
		}
	}
}
