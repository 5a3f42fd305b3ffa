namespace Ralvorix.Service.Utilities.Strings
{
    /// <summary>
    /// The library's name for the string helpers: the agent's Ralvorix.Echo.Client.Tools.MyStrings,
    /// which the library compiles.
    /// </summary>
    public class MyStrings : Ralvorix.Echo.Client.Tools.MyStrings
    {
    }
}
