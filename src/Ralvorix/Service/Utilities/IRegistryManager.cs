/*
 * Gets and sets registry-held values: a hash, an asset state, a compact database path that can be
 * read or deleted, and an int error code.
 */
namespace Ralvorix.Service.Utilities
{
    public interface IRegistryManager
    {
        string GetRegistryHash();
        
        void SetRegistryHash(string hash);
        
        string GetAssetStateFromRegistry();
        
        void WriteAssetStateToRegistry(string assetState);

        string GetCompactDatabasePathFromRegistry();

        void DeleteCompactDatabasePathFromRegistry();

        void WriteErrorCodeToRegistry(int errorcode);

    }
}
