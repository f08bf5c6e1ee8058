// A small working replacement of the maker's utility library (Obnedor.UniLib), not the library itself:
// only the members that the engine calls, written from their callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor.UniLib
{
	public static class ObnedorTools
	{
		/// <summary>
		/// The key's value as T, converted when convert is set (JSON numbers arrive as long or double);
		/// def when the dictionary is null, the key is absent or the value does not convert.
		/// </summary>
		public static T GetDictionaryValue<T>(Dictionary<string, object> dictionary, string key, T def, bool convert)
		{
			object value;
			if (dictionary == null || !dictionary.TryGetValue(key, out value)) {
				return def;
			}
			if (value is T) {
				return (T)value;
			}
			try {
				if (convert && value is IConvertible) {
					return (T)Convert.ChangeType(value, typeof(T));
				}
			} catch (Exception) {
			}
			return def;
		}

		public static int ToInt(object value, int def)
		{
			int result;
			return value != null && int.TryParse(value.ToString(), out result) ? result : def;
		}

		public static bool IntToBool(int value)
		{
			return value != 0;
		}

		public static int BoolToInt(bool value)
		{
			return value ? 1 : 0;
		}

		/// <summary>
		/// Sets the layer of gameObject and of all its descendants.
		/// </summary>
		public static void ChangeLayer(GameObject gameObject, int layer)
		{
			gameObject.layer = layer;
			for (int i = 0; i < gameObject.transform.childCount; i++) {
				ChangeLayer(gameObject.transform.GetChild(i).gameObject, layer);
			}
		}

		/// <summary>
		/// An Android device's external storage directory; this desktop platform has none.
		/// </summary>
		public static string GetExternalStorageDirectory()
		{
			return string.Empty;
		}
	}

	public static class UniLibEditorPrefsConfig
	{
		public static bool IsDownloadResource { get; set; }
	}
}
