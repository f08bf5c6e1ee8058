// A stand-in for Unity's assets and their loading, not Unity itself. Nothing is drawn or played:
// a texture keeps its bytes, a clip, a font, a material and a shader are plain named objects.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32,
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp,
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
	}

	public enum FontStyle
	{
		Normal,
		Bold,
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode { get; set; }

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
		}

		/// <summary>
		/// Keeps the image's bytes; nothing is decoded.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			this.bytes = data;
			return data != null && data.Length > 0;
		}

		internal byte[] bytes;
	}

	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] bytes { get; private set; }

		public string text
		{
			get { return Encoding.UTF8.GetString(this.bytes); }
		}
	}

	public class AudioClip : Object
	{
	}

	public class Font : Object
	{
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
		}
	}

	/// <summary>
	/// Keys are not kept: every curve is linear from 0 to 1.
	/// </summary>
	public class AnimationCurve
	{
		public float Evaluate(float time)
		{
			return time;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// The file at path, extension left out, in the Resources folder beside the running program:
		/// a Texture2D from an image, an AudioClip from a sound, a TextAsset from any other file.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (!Directory.Exists(Path.GetDirectoryName(file))) {
				return null;
			}
			foreach (string found in Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*")) {
				Type kind = typeof(TextAsset);
				switch (Path.GetExtension(found).ToLowerInvariant()) {
				case ".png": case ".jpg": case ".jpeg":
					kind = typeof(Texture2D);
					break;
				case ".wav": case ".ogg": case ".mp3":
					kind = typeof(AudioClip);
					break;
				}
				if (systemTypeInstance.IsAssignableFrom(kind)) {
					return Make(kind, Path.GetFileName(file), File.ReadAllBytes(found));
				}
			}
			return null;
		}

		public static void UnloadUnusedAssets()
		{
		}

		internal static Object Make(Type type, string name, byte[] bytes)
		{
			Object asset = null;
			if (type.IsAssignableFrom(typeof(Texture2D))) {
				Texture2D texture = new Texture2D(0, 0);
				texture.LoadImage(bytes);
				asset = texture;
			} else if (type == typeof(TextAsset)) {
				asset = new TextAsset(bytes);
			} else if (type == typeof(AudioClip)) {
				asset = new AudioClip();
			}
			if (asset != null) {
				asset.name = name;
			}
			return asset;
		}
	}

	/// <summary>
	/// Here a bundle file simply holds its one asset's bytes.
	/// </summary>
	public class AssetBundle : Object
	{
		private byte[] bytes;

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) {
				return null;
			}
			return new AssetBundle { bytes = File.ReadAllBytes(path), name = Path.GetFileNameWithoutExtension(path) };
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return Resources.Make(typeof(T), name, this.bytes) as T;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
