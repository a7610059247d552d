/*
 * Wraps the static ProtectedData.Protect and Unprotect calls behind an instance interface, so code
 * can take data protection as an injected dependency; both methods pass their arguments straight
 * through and return the library's result unchanged, including its exceptions.
 */
using System.Security.Cryptography;

namespace QUANOLIO_RICH.Adapters
{
    public interface IProtectedDataAdapter
    {
        byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope);
        byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope);
    }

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
}
