/*
 * Runs EncryptionService against the real file system in its own temp folder. The service resolves
 * the credentials object and IFileSystem from a provider, and ReadTenantKey leaves the decrypted
 * key on the shared credentials, which is where the tests check it. xUnit builds a new instance
 * per test, so each test gets a fresh folder that Dispose deletes.
 */
using System.IO.Abstractions;
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Services;
using Xunit;

namespace RICH.Tests;

public class EncryptionServiceTests : IDisposable
{
    private readonly string dataPath = Directory.CreateTempSubdirectory("rich-tenant").FullName;
    private readonly ICredentialsServiceRich credentials = new CredentialsServiceRich();
    private readonly EncryptionService service;

    public EncryptionServiceTests()
    {
        var services = new ServiceCollection()
            .AddSingleton(credentials)
            .AddSingleton<IFileSystem, FileSystem>()
            .BuildServiceProvider();
        service = new EncryptionService(services);
    }

    public void Dispose() => Directory.Delete(dataPath, true);

    [Fact]
    public void TenantKeyIsReadWithItsPasswordAndSurvivesAPasswordChange()
    {
        service.CreateTenantKey(dataPath, "alt");
        service.ReadTenantKey(dataPath, "alt");
        var key = credentials.EncryptionKey;
        Assert.Equal(32, key.Length);

        // Clearing the key before re-encrypting and before reading again means the final assertion
        // only passes if the read with the new password set the key itself.
        credentials.EncryptionKey = null!;
        service.ReEncryptTenantKey(dataPath, "alt", "neu");
        credentials.EncryptionKey = null!;
        service.ReadTenantKey(dataPath, "neu");
        Assert.Equal(key, credentials.EncryptionKey);

        // A wrong password almost always fails at the padding; where it does not, the key differs.
        try
        {
            service.ReadTenantKey(dataPath, "alt");
            Assert.NotEqual(key, credentials.EncryptionKey);
        }
        catch (CryptographicException)
        {
        }
    }

    [Fact]
    public void FilesAreWrittenEncryptedWithTheTenantKey()
    {
        service.CreateTenantKey(dataPath, "pw");
        service.ReadTenantKey(dataPath, "pw");
        var file = Path.Combine(dataPath, "doc.bin");
        var content = "Sitzungsprotokoll"u8.ToArray();

        service.WriteFile(content, file);

        // Everything after the file's first 16 bytes must differ from the plaintext, so the
        // content is not stored as given.
        Assert.NotEqual(content, File.ReadAllBytes(file)[16..]);
        // The round trip only works with the key loaded at the start of the test still on the
        // credentials.
        Assert.Equal(content, service.ReadFileBytes(file));
    }
}
