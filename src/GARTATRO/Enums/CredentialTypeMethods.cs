namespace GARTATRO.Enums
{
    /// <summary>The icons the credential lists show for each kind of credential.</summary>
    public static class CredentialTypeMethods
    {
        /// <summary>The icon's file name under images/.</summary>
        public static string GetIcon(CredentialType type)
        {
            switch (type)
            {
                case CredentialType.Windows: return "evsuccess.png";
                case CredentialType.AWS: return "cloud_aws16.png";
                case CredentialType.Azure: return "azure16.png";
                case CredentialType.Office365: return "office365_16.png";
                case CredentialType.Intune: return "intune16.png";
                default: return "network.png";
            }
        }
    }
}
