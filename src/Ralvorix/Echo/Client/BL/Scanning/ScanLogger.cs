/*
 * Implements IScanLogging by printing to the console; the asset arguments are ignored and no
 * method writes a file.
 */
using Ralvorix.Scanning;
using Ralvorix.Service.Utilities.Logging;
using System;

namespace Ralvorix.Echo.Client.BL.Scanning
{
	public class ScanLogger : IScanLogging
	{
		public void LogToFile(Exception exception, string section = null)
		{
			Console.WriteLine(exception);
		}

		public void LogDebug(string sectionName, IAsset asset, string message)
		{
			LogSection temp;
			// Section methods print only when sectionName parses as a LogSection member; any other
			// name drops the message silently.
			if (!Enum.TryParse(sectionName, out temp)) 
				return;

			Console.WriteLine(message);
		}

		public void LogToFile(IAsset asset, Exception e, string message)
		{
			// Exception message and caller text are joined with no separator.
			Console.WriteLine(e.Message + message);
		}

		public void LogSection(string sectionName, string message)
		{
			LogSection temp;
			if (!Enum.TryParse(sectionName, out temp))
				return;

			Console.WriteLine(message);
		}

		public void LogSection(string sectionName, IAsset asset, Exception ex)
		{
			LogSection temp;
			if (!Enum.TryParse(sectionName, out temp))
				return;

			Console.WriteLine(ex.Message);
		}

		public void DBG(IAsset asset, string message)
		{
			Console.WriteLine(message);
		}

		public void DBG(IAsset asset, Exception ex, string message)
		{
			// Only the exception's message is printed; message is dropped.
			Console.WriteLine(ex.Message);
		}

		public void LogToFile(IAsset asset, Exception e)
		{
			Console.WriteLine(e.Message);
		}
	}
}
