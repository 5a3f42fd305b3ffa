namespace GARTATRO.DAL
{
    /// <summary>The scanning credentials (tsysCredentials).</summary>
    public class CredentialRepository
    {
    }
}
