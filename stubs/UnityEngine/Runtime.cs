// A stand-in for Unity's runtime classes, not Unity itself: the time, the application, the screen,
// the device, saved preferences, the log and the inspector attributes, as the engine calls them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }

		public static int frameCount { get; internal set; }
	}

	public enum RuntimePlatform
	{
		LinuxPlayer,
		IPhonePlayer,
		Android,
	}

	public enum SystemLanguage
	{
		English,
		Japanese,
	}

	/// <summary>
	/// A desktop player; its data folders lie beside the running program and are made on first use.
	/// </summary>
	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get { return Folder("PersistentData"); }
		}

		public static string temporaryCachePath
		{
			get { return Folder("TemporaryCache"); }
		}

		public static string streamingAssetsPath
		{
			get { return Folder("StreamingAssets"); }
		}

		private static string Folder(string name)
		{
			return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, name)).FullName;
		}
	}

	public enum ScreenOrientation
	{
		Portrait,
		LandscapeLeft,
	}

	public static class Screen
	{
		public static ScreenOrientation orientation { get; set; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The memory this process may use, in megabytes.
		/// </summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}

	public static class Profiler
	{
		/// <summary>
		/// The managed heap in use, in bytes.
		/// </summary>
		public static uint usedHeapSize
		{
			get { return (uint)GC.GetTotalMemory(false); }
		}
	}

	/// <summary>
	/// Kept for the run.
	/// </summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static void Save()
		{
		}
	}

	/// <summary>
	/// Writes to the standard error, so that a host's own output stays apart.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute
	{
		public ContextMenu(string itemName)
		{
		}
	}
}
