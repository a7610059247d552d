/*
 * Unlocks the tenant's encrypted local database. ReceiveEncryptionKey derives an Argon2 key from
 * the password and the salt in tenant.cfg, uses it as an AES key to decrypt tenant.aes, and stores
 * the result in the shared Application.Encryptor.Key. The two Validate methods then pass that key,
 * padded and written as hex, to the database context provider as its password, and read a setting
 * when the database file exists. They differ only in how they handle a CryptographicException:
 * Validate offers a re-encrypt dialog, while ValidateWithoutReencrypt reports a wrong password.
 */
using LibData;
using LibData.zendeNo;
using LibData.Tools;
using LibData.Tools.Crypt;
using LibData.Tools.Logging;
using LibData.classes.tools;
using LibData.classes.tools.models;
using Isopoh.Cryptography.Argon2;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.classes.utils;
using QUANOLIO_RICH.windows.messageboxes;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;

namespace QUANOLIO_RICH.classes.Middleware.Encryption;

public class EncryptionMiddleware : middleware.MiddlewareBase, IEncryptionMiddleware
{
    #region Properties and Variables
    private IFileSystem Filesystem => Dependencies.Filesystem;
    #endregion

    #region Constructor and Methods
    public EncryptionMiddleware(IDependencyContainerRich dependencies) : base(dependencies)
    {
    }

    /// <summary>
    /// Result codes are 5 when the re-encrypt dialog is cancelled, 6 when it returns anything else,
    /// and -1 for any other error. The exception is OutOfMemoryException, which is logged and
    /// rethrown.
    /// </summary>
    public MiddlewareResult Validate(string password)
    {
        try
        {
            // Create encryption key and set the passphrase for the database
            ReceiveEncryptionKey(password);
            // Must follow ReceiveEncryptionKey, which sets the key read here. For example, padded
            // bytes 0A-FF become "0AFF" once the dashes are removed. When the tenant has no
            // encryption, ReceiveEncryptionKey returns early and the previous Encryptor.Key is
            // used.
            Dependencies.RichDbContextProvider.SetDbPassword(BitConverter.ToString(Utils.PadDbKey(Application.Encryptor.Key)).Replace("-", string.Empty));

            // This read runs after the password has been set. A CryptographicException from it, or
            // from any earlier step in the try block, ends up in the handler below.
            if (Filesystem.File.Exists(Path.Combine(SC.ClientPath, "data", "RICH.sqlite")))
                Dependencies.UserSettings.ReadString("rimversion", null);
        }
        catch (OutOfMemoryException oom)
        {
            Dependencies.LoggingAdapter.LogException("Fehler beim Entschlüsseln der Datenbank", LogLevel.Error, oom);
            throw;
        }
        catch (CryptographicException ce)
        {
            Dependencies.LoggingAdapter.LogException("Fehler beim Entschlüsseln der Datenbank", LogLevel.Info, ce);
            Dependencies.LoggingAdapter.Info("Datenbank umschlüsseln");
            // Starts as Cancel, so it stays Cancel unless the dialog, run synchronously on the UI
            // thread, returns another value.
            var mbResult = ReEncryptMessageBox.ReEncryptMessageBoxResult.Cancel;
            Dependencies.ApplicationDispatcher.RunAsync(() => mbResult = Dependencies.DialogsProvider.ShowReEncryptMessageBox(password));

            if (mbResult == ReEncryptMessageBox.ReEncryptMessageBoxResult.Cancel)
                return new MiddlewareResult(false, 5, null, Application.GetString("EncryptionOldPasswordIncorrect"));

            return new MiddlewareResult(true, 6, null, null);
        }
        catch (Exception ex)
        {
            Dependencies.LoggingAdapter.LogException("Fehler beim Entschlüsseln der Datenbank", LogLevel.Error, ex);
            return new MiddlewareResult(false, -1, null, "Fehler beim Entschlüsseln der Datenbank");
        }

        return new MiddlewareResult(true);
    }

    public MiddlewareResult ValidateWithoutReencrypt(string password)
    {
        try
        {
            ReceiveEncryptionKey(password);
            Dependencies.RichDbContextProvider.SetDbPassword(BitConverter.ToString(Utils.PadDbKey(Application.Encryptor.Key)).Replace("-", string.Empty));

            if (Filesystem.File.Exists(Path.Combine(SC.ClientPath, "data", "RICH.sqlite")))
                Dependencies.UserSettings.ReadString("rimversion", null);
        }
        catch (OutOfMemoryException oom)
        {
            Dependencies.LoggingAdapter.LogException("Fehler beim Entschlüsseln der Datenbank", LogLevel.Error, oom);
            throw;
        }
        catch (CryptographicException ce)
        {
            Dependencies.LoggingAdapter.LogException("Fehler beim Entschlüsseln der Datenbank", LogLevel.Info, ce);
            // Here a CryptographicException is taken as a wrong password, with code 0 and no
            // re-encrypt offer; other errors also use code 0.
            return new MiddlewareResult(false, 0, null, "Das angegebene Passwort ist nicht korrekt.");
        }
        catch (Exception ex)
        {
            Dependencies.LoggingAdapter.LogException("Fehler beim Entschlüsseln der Datenbank", LogLevel.Error, ex);
            return new MiddlewareResult(false, 0, null, "Fehler beim Entschlüsseln der Datenbank");
        }

        return new MiddlewareResult(true);
    }

    /// <summary>
    /// Returns the key, salt and configuration bytes, or null when the selected tenant has no
    /// encryption mode. The Validate methods ignore the return value and rely only on the side
    /// effect on Application.Encryptor.Key.
    /// </summary>
    public static Dictionary<string, byte[]> ReceiveEncryptionKey(string password)
    {
        // If tenant does not have encryption do nothing
        if (TenantsList.SelectedTenant.CurrentEncryptionMode == TenantModel.EncryptionMode.None)
            return null;

        // Read the salt and configuration, they are necessary to create valid key from password
        var saltAndConfiguration = File.ReadLines(Path.Combine(SC.ClientPath, "data", "tenant.cfg")).ToList();
        // tenant.cfg holds the base64 salt on its first line and the base64 UTF-8 configuration on
        // its second. A file with fewer lines throws, which Validate reports as the general error
        // with code -1.
        var salt = Convert.FromBase64String(saltAndConfiguration[0]);
        var configuration = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(saltAndConfiguration[1]));

        // Create argon2 key for AES decryption
        var argon2VHash = HashingUtils.CreateArgon2Hash(password, salt, "2019");
        // The Argon2 hash only unwraps the stored key; the database itself uses the decrypted
        // keyBytes.
        var aesEncryptor = new AesCrypt { Key = argon2VHash };

        // Read encrypted key bytes and decrypt them with aes key
        var keyBytes = aesEncryptor.ReadFileBytes(Path.Combine(SC.ClientPath, "data", "tenant.aes"));
        // Shared state that SetDbPassword reads in both Validate methods.
        Application.Encryptor.Key = keyBytes;

        // Return the result in dictionary
        return new Dictionary<string, byte[]>
        {
            { "key", keyBytes },
            { "salt", salt },
            { "configuration", System.Text.Encoding.UTF8.GetBytes(configuration) }
        };
    }
    #endregion
}
