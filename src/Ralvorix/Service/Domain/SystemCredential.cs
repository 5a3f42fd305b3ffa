namespace Ralvorix.Service.Domain
{
    /// <summary>
    /// A named user and password that a scan logs on with.
    /// </summary>
    public class SystemCredential
    {
        public SystemCredential(string name, string username, string password)
        {
            Name = name;
            Username = username;
            Password = password;
        }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
