namespace GARTATRO.Enums
{
    /// <summary>The outcome of checking a Windows account's user name and password.</summary>
    public enum CredentialStatus
    {
        Valid,
        LoginFailure
    }
}
