namespace Ralvorix.Service.Utilities.Credentials
{
    /// <summary>
    /// The credentials kept for a domain.
    /// </summary>
    public class KeyRing
    {
    }
}
