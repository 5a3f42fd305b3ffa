using System.Collections.Generic;
using System.Linq;

/// <summary>
/// List checks used by the scan.
/// </summary>
internal static class b
{
	/// <summary>
	/// True when the list holds at least one entry with content.
	/// </summary>
	public static bool av<T>(List<T> list)
	{
		return list.Any(e => e != null && !string.IsNullOrWhiteSpace(e.ToString()));
	}
}
