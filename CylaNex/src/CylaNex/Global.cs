using ValdeTra.Mpp;

namespace CylaNex
{
	/// <summary>
	/// The language the reports are written in, set by HReports when it is built.
	/// </summary>
	public static class Global
	{
		public static Lang lang;
		public static string Language;
	}
}
