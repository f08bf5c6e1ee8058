// A small working replacement of the maker's utility library (Obnedor.UniLib.Resource), not the
// library itself: the application's settings that resource paths are built from.
using System.Reflection;

namespace Obnedor.UniLib.Resource
{
	public class UniLibSettings
	{
		private static readonly UniLibSettings settings = new UniLibSettings();

		public static UniLibSettings GetInstance()
		{
			return settings;
		}

		/// <summary>
		/// The application's identifier: here the running program's name.
		/// </summary>
		public string AndroidPackageName
		{
			get { return Assembly.GetEntryAssembly().GetName().Name; }
		}
	}
}
