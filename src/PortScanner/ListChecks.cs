using System.Collections.Generic;
using System.Linq;

/// <summary>
/// List checks used by the scan.
/// </summary>
internal static class ListChecks
{
	/// <summary>
	/// True when the list holds at least one entry with content.
	/// </summary>
	public static bool HasContent<T>(List<T> list)
	{
		return list.Any(e => e != null && !string.IsNullOrWhiteSpace(e.ToString()));
	}
}
