/*
 * Saves INI settings, either all at once or from an EchoIniInfo.
 */
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Client.IBL
{
    public interface IIniFileManager
    {
        void Save();

        void SaveEchoSettings(EchoIniInfo settings);
    }
}
