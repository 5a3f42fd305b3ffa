/*
 * Loads IConfigSettings from a file, and writes given settings to a named config file, returning a
 * bool.
 */
using Ralvorix.Echo.Server.Domain;

namespace Ralvorix.Echo.Client.IBL
{
    public interface IConfigSettingsProvider
    {
        bool UpdateConfigSettings(IConfigSettings configSettings, string configfile);

        IConfigSettings LoadConfigFromFile();
    }
}
