namespace Ralvorix.Service.Domain.Echo
{
    /// <summary>
    /// An asset of an agent group.
    /// </summary>
    public class EchoAsset : EntityBase
    {
    }
}
