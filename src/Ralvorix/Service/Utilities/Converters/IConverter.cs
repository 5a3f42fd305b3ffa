/*
 * Converts a Tin to a Tout, with contravariant input and covariant output.
 */
namespace Ralvorix.Service.Utilities.Converters
{
    public interface IConverter<in Tin, out Tout>
    {
        Tout Convert(Tin obj);
    }
}
