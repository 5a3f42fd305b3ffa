/*
 * Gives the client scan, update, status and config calls without per-call ids. The asset id and
 * operating system live in settable properties, and the agent key is read-only. UpdateClient
 * returns the installer as a MemoryStream, which IUpdateHelper.SaveInstaller accepts.
 */
using System;
using System.IO;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Client.ISA
{
    public interface ICommunicationSender
    {
        Guid AgentKey { get; }

        Guid AssetId
        {
            get;
            set;
        }

        OperatingSystemFamily OperatingSystem
        {
            get;
            set;
        }

        AssetStatus GetAssetStatus();
        string GetConfigFile();
        bool CreateAndSendScan(byte[] content);
        MemoryStream UpdateClient(string dalteLorVersion);
    }
}
