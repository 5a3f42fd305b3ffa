namespace Ralvorix.Service.Domain.Enums
{
    /// <summary>
    /// Kind of a Chrome OS scanning filter.
    /// </summary>
    public enum ChromeOsFilterType
    {
    }
}
