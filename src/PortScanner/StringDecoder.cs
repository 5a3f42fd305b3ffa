/// <summary>
/// The tool's hidden strings. Stand-in: the text behind each number is not in the tree, so the number
/// itself is returned as text (for example "#-2008734736"); nothing is decoded.
/// </summary>
internal static class StringDecoder
{
	public static string fz(int id)
	{
		return "#" + id;
	}
}
