namespace Ralvorix.Service.Utilities.Converters
{
    /// <summary>
    /// A converter whose input and output are of one type.
    /// </summary>
    public interface IConverter<T>
    {
        T Convert(T obj);
    }
}
