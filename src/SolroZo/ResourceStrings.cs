/// <summary>
/// Stand-in for the hidden-string table: the strings are not decoded, each call returns its
/// argument as text.
/// </summary>
internal static class ResourceStrings
{
  public static string aqg(int id)
  {
    return "#" + id;
  }
}
