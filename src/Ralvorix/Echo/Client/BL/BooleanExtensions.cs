/*
 * Turns a bool into the lowercase "true" or "false" text that XML boolean values use.
 */
namespace Ralvorix.Echo.Client.BL
{
    public static class BooleanExtensions
    {
        public static string ToXmlString(this bool ob)
        {
            if (ob)
                return "true";
            else
                return "false";
        }
    }
}
