/*
 * Compares two version strings to decide whether the client needs an update. It also saves an
 * installer stream through IFileSystem, the same MemoryStream type that
 * ICommunicationSender.UpdateClient returns.
 */
using System.IO;
using Ralvorix.Echo.Shared.Tools;

namespace Ralvorix.Echo.Client.IBL
{
    public interface IUpdateHelper
    {
        bool ClientNeedsUpdate(string dalteLorVersion, string version);

        bool SaveInstaller(MemoryStream dalteLorInstaller, IFileSystem fileSystem);
    }
}
