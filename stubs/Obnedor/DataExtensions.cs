// A small working replacement of the maker's utility library (namespace Obnedor), not the library
// itself: the JSON, dictionary and array extensions that the settings call.
using System.Collections.Generic;
using Obnedor.UniLib.Data;

namespace Obnedor
{
	public static class DataExtensions
	{
		/// <summary>
		/// Dictionary&lt;string,object&gt;, List&lt;object&gt;, long, double, string, bool or null; null
		/// for a null or empty text.
		/// </summary>
		public static object DeserializeJson(this string json)
		{
			return JsonData.Parse(json);
		}

		/// <summary>
		/// A new dictionary holding the first's entries overwritten by the second's.
		/// </summary>
		public static Dictionary<string, object> MergeDictionary(this Dictionary<string, object> first, Dictionary<string, object> second)
		{
			Dictionary<string, object> merged = new Dictionary<string, object>(first);
			if (second != null) {
				foreach (KeyValuePair<string, object> entry in second) {
					merged[entry.Key] = entry.Value;
				}
			}
			return merged;
		}

		/// <summary>
		/// A new array with count more slots, each holding item.
		/// </summary>
		public static T[] AppendArray<T>(this T[] array, int count, T item)
		{
			T[] appended = new T[array.Length + count];
			array.CopyTo(appended, 0);
			for (int i = array.Length; i < appended.Length; i++) {
				appended[i] = item;
			}
			return appended;
		}
	}
}
