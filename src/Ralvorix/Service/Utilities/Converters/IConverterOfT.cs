namespace Ralvorix.Service.Utilities.Converters
{
    /// <summary>
    /// A converter whose input and output are of one type (callers cast it to the two-type form).
    /// </summary>
    public interface IConverter<T> : IConverter<T, T>
    {
    }
}
