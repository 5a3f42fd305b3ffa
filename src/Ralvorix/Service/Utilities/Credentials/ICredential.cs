/*
 * A credential is a cached item keyed by an int ID, is comparable to other credentials and is
 * disposable. It holds its password, second password, JSON key and API key as SecureString values.
 * It also exposes a username, type, global flag, display name, flag byte, SSH key, Azure and
 * Intune application IDs, API URL and context.
 */
using Ralvorix.Service.Utilities.Caching;
using System;
using System.Security;

namespace Ralvorix.Service.Utilities.Credentials
{
    public interface ICredential : IComparable<ICredential>, ICachedData<int>, IDisposable
    {
        string Username { get; }
        SecureString Password { get; }
        SecureString Password2 { get; }
        CredentialType Type { get; }
        bool IsGlobal { get; }
        string DisplayName { get; }
        byte Flags { get; }
        string SSHKey { get; }
        Guid? AzureApplicationId { get; }
        Guid? IntuneApplicationId { get; }
        string ApiURL { get; }
        SecureString JsonKey { get; }
        SecureString ApiKey { get; }
        string Context { get; }
    }
}
