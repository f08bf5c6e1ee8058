using System.Collections.Generic;
using System.Text.Json;

namespace ScenarioEngine
{
	/// <summary>
	/// The game's saved values under its namespace: here the pages already read.
	/// </summary>
	public static class SaveData
	{
		private static string saveNamespace = string.Empty;

		private static Dictionary<string, object> values = new Dictionary<string, object>( );

		public static void Initialize( string ns, string json )
		{
			saveNamespace = ns;
			values = Utility.DeserializeJson( json ) as Dictionary<string, object> ?? new Dictionary<string, object>( );
		}

		private static string ReadKey( string script, int page )
		{
			return saveNamespace + ".read." + script + "." + page;
		}

		public static void SetRead( string script, int page )
		{
			values[ReadKey( script, page )] = true;
		}

		public static bool IsRead( string script, int page )
		{
			return values.ContainsKey( ReadKey( script, page ) );
		}

		/// <summary>
		/// The values as the json that Initialize takes.
		/// </summary>
		public static string ToJson( )
		{
			return JsonSerializer.Serialize( values );
		}
	}
}
