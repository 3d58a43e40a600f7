/*
 * Sets the resource culture and the current thread's culture and UI culture. Exactly "ru" selects
 * ru-RU; any other value, null included, selects English.
 */
using obveza.Transport.Properties;
using System.Globalization;
using System.Threading;

namespace obveza.Transport
{
	public static class CultureControl
	{
		public static void setResourceCulture(string culture)
		{
			Resources.Culture = culture == "ru"
			? new CultureInfo("ru-RU")
			: new CultureInfo("en");
			Thread.CurrentThread.CurrentCulture = Resources.Culture;
			Thread.CurrentThread.CurrentUICulture = Resources.Culture;
		}
	}
}
