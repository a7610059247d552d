/*
 * Keeps a random 32-byte tenant key on disk, AES-encrypted under a key derived from a password
 * with Argon2, and then uses that tenant key to encrypt and decrypt other files. CreateTenantKey
 * writes tenant.aes (the encrypted key) and tenant.cfg (salt and Argon2 config version).
 * ReadTenantKey and ReEncryptTenantKey read tenant.cfg back, derive the same Argon2 key, decrypt
 * tenant.aes and store the result in credentialsService.EncryptionKey. The overloads without a key
 * argument use that stored key, so one of those two methods must run first. Every encrypted file
 * is the 16-byte IV followed by AES ciphertext with the default mode and padding.
 */
using Isopoh.Cryptography.Argon2;
using Isopoh.Cryptography.SecureArray;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System.IO;
using System.IO.Abstractions;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace QUANOLIO_RICH.Services
{
    public class EncryptionService : IEncryptionService
    {
        public EncryptionService(IServiceProvider services)
        {
            credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
            fileSystem = services.GetRequiredService<IFileSystem>();
        }

        private readonly ICredentialsServiceRich credentialsService;
        private readonly IFileSystem fileSystem;
        private const int IV_LENGTH = 16;

        /// <summary>
        /// Argon2 parameter sets, keyed by the version string stored in tenant.cfg; "2019" is the
        /// only entry. CreateArgon2Hash copies fields from an entry and supplies its own Password
        /// and Salt, so the arrays set here do not take part in hashing. HashLength 32 yields a
        /// 32-byte AES-256 key.
        /// </summary>
        private static readonly Dictionary<string, Argon2Config> Argon2Configs = new()
        {
            {
                "2019", new()
                {
                    Type = Argon2Type.HybridAddressing,
                    Version = Argon2Version.Nineteen,
                    TimeCost = 3,
                    MemoryCost = 131072,
                    Lanes = 4,
                    Threads = 4,
                    Password = new byte[8],
                    Salt = new byte[8],
                    HashLength = 32
                }
            },
        };

        public void CreateTenantKey(string dataPath, string password)
        {
            // 32 bytes makes the tenant key an AES-256 key.
            byte[] tenantKey = new byte[32];
            byte[] salt = new byte[32];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(tenantKey);
                rng.GetBytes(salt);
            }

            // A fresh salt is drawn on each call, so calling this again replaces both tenant.aes
            // and tenant.cfg.
            var argon2Key = CreateArgon2Hash(password, salt, "2019");

            WriteFile(tenantKey, Path.Combine(dataPath, "tenant.aes"), argon2Key);

            // tenant.cfg holds the Base64 salt, a newline and the Base64 version: a 32-byte salt
            // gives 44 characters, and the 4 UTF-8 bytes of "2019" give 8.
            byte[] saltBase64Bytes = Encoding.UTF8.GetBytes(Convert.ToBase64String(salt));
            byte[] newline = Encoding.UTF8.GetBytes(Environment.NewLine);
            byte[] versionBase64Bytes = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes("2019")));
            List<byte> combined = new(saltBase64Bytes.Length + newline.Length + versionBase64Bytes.Length);
            // SetCount gives the list its full length so that AsSpan covers every byte; without it
            // the span would be empty and the CopyTo calls below would throw.
            CollectionsMarshal.SetCount(combined, saltBase64Bytes.Length + newline.Length + versionBase64Bytes.Length);
            Span<byte> combinedSpan = CollectionsMarshal.AsSpan(combined);

            int offset = 0;
            new ReadOnlySpan<byte>(saltBase64Bytes).CopyTo(combinedSpan.Slice(offset, saltBase64Bytes.Length));
            offset += saltBase64Bytes.Length;
            new ReadOnlySpan<byte>(newline).CopyTo(combinedSpan.Slice(offset, newline.Length));
            offset += newline.Length;
            new ReadOnlySpan<byte>(versionBase64Bytes).CopyTo(combinedSpan.Slice(offset, versionBase64Bytes.Length));
            offset += versionBase64Bytes.Length;

            byte[] finalValue = combined.ToArray();

            using FileSystemStream stream = fileSystem.FileStream.New(Path.Combine(dataPath, "tenant.cfg"), FileMode.Create, FileAccess.Write);
            stream.Write(finalValue, 0, finalValue.Length);
        }

        public void ReadTenantKey(string dataPath, string password)
        {
            // lines[0] is the salt and lines[1] the version; a file with fewer than two lines
            // throws, and an unknown version throws KeyNotFoundException in CreateArgon2Hash.
            var lines = fileSystem.File.ReadLines(Path.Combine(dataPath, "tenant.cfg")).ToList();

            byte[] salt = Convert.FromBase64String(lines[0]);
            var version = Encoding.UTF8.GetString(Convert.FromBase64String(lines[1]));

            var argon2Key = CreateArgon2Hash(password, salt, version);

            // A wrong password gives a wrong AES key, which normally surfaces as a
            // CryptographicException from the padding check during decryption.
            var returnValue = ReadFileBytes(Path.Combine(dataPath, "tenant.aes"), argon2Key);

            credentialsService.EncryptionKey = returnValue;
        }

        /// <summary>
        /// Keeps the existing salt and version, so tenant.cfg stays as it is; only tenant.aes is
        /// rewritten. The tenant key itself does not change, so files encrypted with it remain
        /// readable.
        /// </summary>
        public void ReEncryptTenantKey(string dataPath, string oldPassword, string newPassword)
        {
            var lines = fileSystem.File.ReadLines(Path.Combine(dataPath, "tenant.cfg")).ToList();

            byte[] salt = Convert.FromBase64String(lines[0]);
            var version = Encoding.UTF8.GetString(Convert.FromBase64String(lines[1]));

            var argon2KeyOld = CreateArgon2Hash(oldPassword, salt, version);

            var plainText = ReadFileBytes(Path.Combine(dataPath, "tenant.aes"), argon2KeyOld);

            // The decrypted key is stored before re-encryption, so the service holds the tenant
            // key afterwards even if the write below fails.
            credentialsService.EncryptionKey = plainText;

            var argon2KeyNew = CreateArgon2Hash(newPassword, salt, version);

            WriteFile(plainText, Path.Combine(dataPath, "tenant.aes"), argon2KeyNew);
        }

        public static byte[] CreateArgon2Hash(string password, byte[] salt, string configVersion)
        {
            var config = new Argon2Config
            {
                Type = Argon2Configs[configVersion].Type,
                Version = Argon2Configs[configVersion].Version,
                TimeCost = Argon2Configs[configVersion].TimeCost,
                MemoryCost = Argon2Configs[configVersion].MemoryCost,
                Lanes = Argon2Configs[configVersion].Lanes,
                Threads = Argon2Configs[configVersion].Threads,
                HashLength = Argon2Configs[configVersion].HashLength,
                Password = UTF8Encoding.UTF8.GetBytes(password),
                Salt = salt
            };

            try
            {
                using var argon2 = new Argon2(config);

                using SecureArray<byte> hash = argon2.Hash();

                // Copies the hash out of the SecureArray before the using declaration disposes it.
                return hash.Buffer.ToArray();
            }
            finally
            {
                // Forces a full, blocking, compacting collection after every hash, whether hashing
                // returned or threw.
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Aggressive, true, true);
            }
        }

        public void WriteFile(byte[] bytes, string filename)
        {
            // Uses the tenant key loaded earlier; if none was loaded, the Aes.Key setter throws.
            WriteFile(bytes, filename, credentialsService.EncryptionKey);
        }

        public void WriteFile(byte[] bytes, string filename, byte[] key)
        {
            using Aes aes = Aes.Create();
            // generate a new IV
            aes.GenerateIV();

            aes.Key = key;

            // A fresh random IV on each write means encrypting the same bytes twice gives
            // different files.
            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            // write the IV to the output file
            using (var outFs = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                // The file is first truncated and given the IV, then reopened in append mode
                // below, so the ciphertext follows the IV directly.
                outFs.Write(aes.IV, 0, IV_LENGTH);
                outFs.Flush();
            }

            using var fsCrypt = new FileStream(filename, FileMode.Append, FileAccess.Write);
            using CryptoStream cs = new(fsCrypt, encryptor, CryptoStreamMode.Write);
            // The final padded block is written when the CryptoStream is disposed at method end;
            // it is disposed before fsCrypt, so that block reaches the file before it closes.
            cs.Write(bytes);
        }

        public Stream ReadFile(string filename)
        {
            // The caller owns the returned MemoryStream, which holds the whole decrypted content
            // and is positioned at 0.
            return ReadFile(filename, credentialsService.EncryptionKey);
        }

        public Stream ReadFile(string filename, byte[] key)
        {
            using Aes aes = Aes.Create();

            aes.Key = key;

            using var fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            // read the IV from the beginning of the input file
            byte[] iv = new byte[IV_LENGTH];
            // Files shorter than 16 bytes cannot hold an IV and are rejected with an IOException.
            if (fs.Read(iv, 0, IV_LENGTH) != IV_LENGTH)
            {
                throw new IOException("Fehler bei der Entschlüsselung: Der IV konnte nicht eingelesen werden.");
            }

            aes.IV = iv.ToArray();

            using var decryptor = aes.CreateDecryptor();
            using CryptoStream cryptoStream = new(fs, decryptor, CryptoStreamMode.Read);
            MemoryStream memoryStream = new();
            int data;

            // Decrypts one byte at a time into memory; the whole plaintext is buffered before
            // returning.
            while ((data = cryptoStream.ReadByte()) != -1)
            {
                memoryStream.WriteByte((byte)data);
            }

            memoryStream.Position = 0;

            return memoryStream;
        }

        public byte[] ReadFileBytes(string filename)
        {
            return ReadFileBytes(filename, credentialsService.EncryptionKey);
        }

        /// <summary>
        /// Same file layout and steps as ReadFile, but returns the plaintext as an array instead of
        /// a stream.
        /// </summary>
        public byte[] ReadFileBytes(string filename, byte[] key)
        {
            using Aes aes = Aes.Create();

            aes.Key = key;

            using var fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            // read the IV from the beginning of the input file
            byte[] iv = new byte[IV_LENGTH];
            if (fs.Read(iv, 0, IV_LENGTH) != IV_LENGTH)
            {
                throw new IOException("Fehler bei der Entschlüsselung: Der IV konnte nicht eingelesen werden.");
            }

            aes.IV = iv.ToArray();

            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            using CryptoStream cs = new(fs, decryptor, CryptoStreamMode.Read);
            using MemoryStream memoryStream = new();

            int data;

            while ((data = cs.ReadByte()) != -1)
            {
                memoryStream.WriteByte((byte)data);
            }

            return memoryStream.ToArray();
        }
    }
}
