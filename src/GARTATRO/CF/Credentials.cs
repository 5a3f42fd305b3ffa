using GARTATRO.Enums;

namespace GARTATRO.CF
{
    /// <summary>The scanning credentials' start page (scanning/Credentials/Default.aspx).</summary>
    public static class Credentials
    {
        /// <summary>Sends a user who may not manage the scanning credentials back to the home page.</summary>
        public static void Load()
        {
            User.Current().CheckRoleRedirect(Permission.Sysadmin);
        }
    }
}
