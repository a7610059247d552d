/*
 * Declares creation and reading of a per-tenant key under a data path, and re-encryption of that
 * key from an old to a new password. It also declares file writes and reads, where each overload
 * pair either omits the key or takes it as a byte array.
 */
using System.IO;

namespace QUANOLIO_RICH.Services
{
    public interface IEncryptionService
    {
        void CreateTenantKey(string dataPath, string password);
        void ReadTenantKey(string dataPath, string password);
        void ReEncryptTenantKey(string dataPath, string oldPassword, string newPassword);
        void WriteFile(byte[] bytes, string filename);
        void WriteFile(byte[] bytes, string filename, byte[] key);
        Stream ReadFile(string filename);
        Stream ReadFile(string filename, byte[] key);
        byte[] ReadFileBytes(string filename);
        byte[] ReadFileBytes(string filename, byte[] key);
    }
}
