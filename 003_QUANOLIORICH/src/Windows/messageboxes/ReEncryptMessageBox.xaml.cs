/*
 * Re-encrypts the stored tenant key file under a new password after the user enters the current
 * one. The Ok handler locks the inputs and runs ReEncrypt on a worker thread. It then either shows
 * the returned error and unlocks the inputs, or closes with Ok. ReEncrypt works in this order: it
 * reads key material with the current password, derives a new Argon2 key from the new password
 * using the existing salt and configuration, backs up tenant.aes, writes the encryptor key into
 * it, and deletes the backup. The failures it catches come back as a false/message pair instead of
 * an exception.
 */
using QUANOLIO_RICH.classes.Middleware.Encryption;
using QUANOLIO_RICH.classes.utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace QUANOLIO_RICH.windows.messageboxes
{
    public partial class ReEncryptMessageBox
    {
        public enum ReEncryptMessageBoxResult : byte
        {
            Ok = 0,
            Cancel,
        }

        private readonly string NewPassword;
        /// <summary>
        /// Starts as Cancel, so closing from the title bar also reports Cancel; only a completed
        /// re-encryption sets Ok.
        /// </summary>
        private ReEncryptMessageBoxResult Result = ReEncryptMessageBoxResult.Cancel;

        public ReEncryptMessageBox(string newPassword)
        {
            InitializeComponent();
            Title = Application.GetString("Hint");
            TbDescription.Text = Application.GetString("EncryptionPasswordHasChanged");

            NewPassword = newPassword;
        }

        public ReEncryptMessageBoxResult DisplayDialog()
        {
            ShowDialog();
            return Result;
        }

        private async void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the password box and both buttons stops a second run or a Cancel while the
            // worker task is busy. They are re-enabled only on failure, because success closes the
            // window.
            PbPassword.IsEnabled = false;
            BtnCancel.IsEnabled = false;
            BtnOk.IsEnabled = false;

            var result = await ReEncrypt();
            // Key is the success flag and Value the localized error text. On failure the dialog
            // stays open so the user can try again.
            if (!result.Key)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(result.Value, Application.GetString("Error"));

                PbPassword.IsEnabled = true;
                BtnCancel.IsEnabled = true;
                BtnOk.IsEnabled = true;

                return;
            }

            Result = ReEncryptMessageBoxResult.Ok;
            Close();
        }

        private Task<KeyValuePair<bool, string>> ReEncrypt()
        {
            // The password is read here on the UI thread, before Task.Run, because WPF controls
            // may only be accessed from the thread that created them.
            var password = PbPassword.Password;
            return Task.Run(() =>
            {
                Dictionary<string, byte[]> res = new();
                try
                {
                    //Use current password to get current tenant key
                    res = EncryptionMiddleware.ReceiveEncryptionKey(password);

                    // Uses the encryptor key as upper-case hex without separators. For the bytes
                    // 0x0A, 0xFF, 0x3C, BitConverter.ToString gives "0A-FF-3C", and removing the
                    // dashes gives "0AFF3C".
                    LibData.classes.zendeno.RichDbContext.DbPassword = BitConverter.ToString(Application.Encryptor.Key).Replace("-", string.Empty);
                    if (File.Exists(Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "RICH.sqlite")))
                    {
                        // An exception from this settings read, like one from
                        // ReceiveEncryptionKey, reaches the catches below and is reported as an
                        // incorrect password.
                        LibData.classes.zendeno.UserSettings.ReadString("rimversion", null);
                    }
                }
                catch (OutOfMemoryException ex)
                {
                    // OutOfMemoryException is caught ahead of the general handler, which would
                    // otherwise take it. It is logged as Fatal, and the user is asked to restart
                    // instead of being told the password is wrong.
                    LibData.Tools.Logging.LogException("Fehler beim Entschlüsseln der Datenbank", LibData.Tools.Logging.LogLevel.Fatal, ex, true);
                    return new KeyValuePair<bool, string>(false, Application.GetString("EncryptionErrorRestart"));
                }
                catch (Exception ex)
                {
                    LibData.Tools.Logging.LogException("Fehler beim Entschlüsseln der Datenbank", LibData.Tools.Logging.LogLevel.Error, ex, true);
                    return new KeyValuePair<bool, string>(false, Application.GetString("PasswordIncorrectLong"));
                }

                byte[] newKey;
                // Only OutOfMemoryException is caught around the hash. Any other exception,
                // including a KeyNotFoundException for a missing "salt" or "configuration" entry,
                // faults the task and is rethrown at the await in ButtonOk_Click.
                try
                {
                    //Generate new key from new password
                    newKey = HashingUtils.CreateArgon2Hash(NewPassword, res["salt"], Encoding.UTF8.GetString(res["configuration"]));
                }
                catch (OutOfMemoryException ex)
                {
                    LibData.Tools.Logging.LogException("Fehler beim Entschlüsseln der Datenbank", LibData.Tools.Logging.LogLevel.Fatal, ex, true);
                    return new KeyValuePair<bool, string>(false, Application.GetString("EncryptionErrorRestart"));
                }

                try
                {
                    // The copy overwrites, so a backup left by an earlier attempt does not block
                    // this one. If the copy fails, tenant.aes has not been changed yet.
                    File.Copy(Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "tenant.aes"), Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "tenant.aes.bak"), true);
                }
                catch (Exception ex)
                {
                    LibData.Tools.Logging.LogException("Fehler beim Kopieren der Datei " + Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "tenant.aes"), LibData.Tools.Logging.LogLevel.Error, ex, true);
                    return new KeyValuePair<bool, string>(false, Application.GetString("EncryptionNewKeyFileCouldNotBeCreated"));
                }

                try
                {
                    //New key for this password
                    var enc = new LibData.Tools.Crypt.AesCrypt
                    {
                        Key = newKey
                    };
                    // The data written is Application.Encryptor.Key itself, with newKey as the
                    // AesCrypt key; neither Application.Encryptor.Key nor DbPassword is changed by
                    // this step.
                    enc.WriteFile(Application.Encryptor.Key, Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "tenant.aes"));
                }
                catch (Exception ex)
                {
                    // Returning here skips the delete below, so tenant.aes.bak stays on disk
                    // beside whatever tenant.aes now holds.
                    LibData.Tools.Logging.LogException("Fehler beim Schreiben der Datei " + Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "tenant.aes"), LibData.Tools.Logging.LogLevel.Error, ex, true);
                    return new KeyValuePair<bool, string>(false, Application.GetString("EncryptionNewKeyFileCouldNotBeCreated"));
                }

                try
                {
                    // The backup is removed only after the write succeeded. A failed delete is
                    // logged but the result is still success.
                    File.Delete(Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "tenant.aes.bak"));
                }
                catch (Exception ex)
                {
                    LibData.Tools.Logging.LogException("Fehler beim Löschen der Datei " + Path.Combine(LibData.zendeNo.SC.ClientPath, "data", "tenant.aes"), LibData.Tools.Logging.LogLevel.Error, ex, true);
                }

                return new KeyValuePair<bool, string>(true, string.Empty);
            });
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = ReEncryptMessageBoxResult.Cancel;
            Close();
        }
    }
}
