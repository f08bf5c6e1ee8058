// A small working replacement of the maker's utility library (Obnedor.UniLib), not the library itself:
// each method serves both as a plain call and as an extension on a path or a name.
using System.IO;
using UnityEngine;

namespace Obnedor.UniLib
{
	public static class ObnedorResourceTools
	{
		/// <summary>
		/// The file's text, null when it is missing.
		/// </summary>
		public static string ReadTextFile(this string path)
		{
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		/// <summary>
		/// The text of a TextAsset in Unity's Resources, null when there is none.
		/// </summary>
		public static string LoadResourceText(this string name)
		{
			TextAsset asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
			return asset != null ? asset.text : null;
		}

		/// <summary>
		/// A clip named after the file, null when it is missing.
		/// </summary>
		public static AudioClip ReadAudioClip(string path)
		{
			if (!File.Exists(path)) {
				return null;
			}
			return new AudioClip { name = Path.GetFileNameWithoutExtension(path) };
		}
	}
}
