/*
 * Sends engine messages to Unity's log and error log.
 */
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// The engine's log, to Unity's.
	/// </summary>
	public static class Debugger
	{
		public static void Log( string message, params object[] values )
		{
			// Log("page", 3, "a") writes "page 3 a"; with no values, only the message.
			Debug.Log( message + ( values.Length > 0 ? " " + string.Join( " ", values ) : string.Empty ) );
		}

		public static void Error( string message )
		{
			Debug.LogError( message );
		}
	}
}
