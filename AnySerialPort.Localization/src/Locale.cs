/*
 * Wraps one ResourceManager over the assembly's Locale resources and switches the calling thread's
 * UI culture, which GetString then uses for lookups. LocaleChanged is raised only when the culture
 * name really changes.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace AnySerialPort.Localization
{
	public class Locale
	{
		internal static string ResourceKey = "AnySerialPort.Localization.Resources.Locale";
		internal static readonly ResourceManager resourceManager = new ResourceManager(ResourceKey, Assembly.GetExecutingAssembly());

		internal static event EventHandler LocaleChanged = null;

		private Locale()
		{ }

		public static string GetString(string name)
		{
			return resourceManager.GetString(name);
		}

		public static void ChangeLocale(string name)
		{
			// Comparing names first means a repeated call with the current culture raises no
			// event.
			if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name != name)
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
				if (LocaleChanged != null)
					LocaleChanged(null, EventArgs.Empty);
			}
		}
	}
}
