/// <summary>
/// Stand-in for the hidden-string helper that the first commit calls but does not hold: it decodes
/// nothing and returns its argument as text ("#" and the number), so the callers run.
/// </summary>
internal static class ek
{
    internal static string bqw(int id)
    {
        return "#" + id;
    }
}
