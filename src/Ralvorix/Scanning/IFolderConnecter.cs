/*
 * Connects to a remote folder and returns an int code, which FailErrorMsg turns into text.
 */
using System.Security;
using Ralvorix.Service.Utilities;

namespace Ralvorix.Scanning
{
    public interface IFolderConnecter
    {
        int Connect(string remotePath, string userName, SecureString password, string assetName);
        /// <summary>
        /// Takes the path, user, password and name from one IAsset instead of four arguments.
        /// </summary>
        int Connect(IAsset myAsset);
        string FailErrorMsg(int errorValue);
        /// <summary>
        /// Takes the connected path rather than implementing IDisposable.
        /// </summary>
        void Dispose(string path);
    }
}
