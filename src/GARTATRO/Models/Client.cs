namespace GARTATRO.Models
{
    /// <summary>A help desk user (htblusers).</summary>
    public class Client
    {
        public int UserID { get; set; }
        public string Name { get; set; }
    }
}
