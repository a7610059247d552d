/*
 * Contract mirroring ProtectedData's Protect and Unprotect, each taking the data, optional entropy
 * and the DataProtectionScope used by Windows data protection.
 */
using System.Security.Cryptography;

namespace QUANOLIO_RICH.classes.Adapters;

public interface IProtectedDataAdapter
{
    byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope);
    byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope);
}
