/*
 * Forwards straight to ProtectedData (Windows DPAPI). Unprotect needs the same entropy and scope
 * that Protect used, and it throws CryptographicException when the data cannot be decrypted.
 */
using System.Security.Cryptography;

namespace QUANOLIO_RICH.classes.Adapters;

public class ProtectedDataAdapter : IProtectedDataAdapter
{
    public byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        return ProtectedData.Protect(userData, optionalEntropy, scope);
    }

    public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        return ProtectedData.Unprotect(encryptedData, optionalEntropy, scope);
    }
}
