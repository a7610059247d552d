/*
 * Keeps a PDF password per media id, with a call that empties the cache.
 */
using System.Security.Cryptography;

namespace QUANOLIO_RICH.Cache
{
    public interface IPdfPasswordCache
    {
        string GetPassword(int mediaId);
        void SetPassword(int mediaId, string password);
        void ClearCache();
    }
}
