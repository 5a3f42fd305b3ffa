namespace Ralvorix.Service.Domain.Lec
{
    /// <summary>
    /// A foreign key of a table schema.
    /// </summary>
    public class ForeignKeySchema
    {
    }
}
