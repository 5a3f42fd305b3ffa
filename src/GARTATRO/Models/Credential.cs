namespace GARTATRO.Models
{
    /// <summary>A stored scanning credential as a mapping lists it (tsysCredentials).</summary>
    public class Credential
    {
        public int CredID { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
    }
}
