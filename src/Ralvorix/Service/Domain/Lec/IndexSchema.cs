namespace Ralvorix.Service.Domain.Lec
{
    /// <summary>
    /// An index of a table schema.
    /// </summary>
    public class IndexSchema
    {
    }
}
