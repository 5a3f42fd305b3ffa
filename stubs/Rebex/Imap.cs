// Stand-in for Rebex.Net.Imap (Rebex is paid and not served): connects, logs in, lists, checks and
// creates mailbox folders through MailKit's ImapClient. Only the members the web console's
// mailbox test calls.
using System;
using System.Collections.Generic;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;

namespace Rebex.Net
{
    /// <summary>How the connection is secured: not at all, or TLS from the first byte.</summary>
    public enum SslMode
    {
        None,
        Implicit
    }

    public class ImapFolder
    {
        internal ImapFolder(IMailFolder folder)
        {
            Name = folder.Name;
        }

        public string Name { get; }
    }

    public class ImapFolderCollection : List<ImapFolder>
    {
    }

    public class Imap : IDisposable
    {
        private readonly ImapClient _client = new ImapClient();

        /// <summary>Milliseconds each network operation may take.</summary>
        public int Timeout
        {
            get { return _client.Timeout; }
            set { _client.Timeout = value; }
        }

        public void Connect(string serverName, int serverPort, SslMode security)
        {
            _client.Connect(serverName, serverPort, security == SslMode.Implicit ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        public void Login(string userName, string password)
        {
            _client.Authenticate(userName, password);
        }

        /// <summary>The folders at the top of the user's mailbox.</summary>
        public ImapFolderCollection GetFolderList()
        {
            var folders = new ImapFolderCollection();
            foreach (IMailFolder folder in Root().GetSubfolders(false))
            {
                folders.Add(new ImapFolder(folder));
            }
            return folders;
        }

        public bool FolderExists(string folderPath)
        {
            try
            {
                _client.GetFolder(folderPath);
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        public void CreateFolder(string folderPath)
        {
            Root().Create(folderPath, true);
        }

        private IMailFolder Root()
        {
            return _client.GetFolder(_client.PersonalNamespaces[0]);
        }

        public void Dispose()
        {
            if (_client.IsConnected)
            {
                _client.Disconnect(true);
            }
            _client.Dispose();
        }
    }
}
