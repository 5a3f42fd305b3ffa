namespace Ralvorix.Service.Domain.Lec
{
    /// <summary>
    /// A column of a table schema.
    /// </summary>
    public class ColumnSchema
    {
    }
}
