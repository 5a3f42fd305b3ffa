/*
 * Declares an internal static class whose Load entry point has an empty body.
 */
using System.Dynamic;


namespace GARTATRO.CF
{
    internal static class TicketSolvedWidget
    {
        public static void Load() { }
    }
}
