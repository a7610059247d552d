/*
 * Lets the user change the text of an existing chat message and hands back the saved MessageModel.
 * The constructor keeps an MD5 fingerprint of the original text. On send, the text is
 * length-checked and compared with that fingerprint. It is then saved either to the local
 * database, when the id is negative or the service worker reports offline, or through PatchMessage
 * on the RIM client. DisplayDialog blocks in ShowDialog and returns Result, which stays null on
 * cancel, on unchanged text or after a failed save.
 */
using System;
using RimHttpClient;
using System.Security.Cryptography;
using DevExpress.Xpf.Core;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using LibData.Iso;
using System.Linq;
using LibData.classes.zendeno;
using RimHttpClient.Models.Chat;
using LibData.Tools;
using LibData.zendeNo.DAO;
using LibData.Service;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;

namespace QUANOLIO_RICH.windows.dialogs.Chat
{
    /// <summary>
    /// Interaktionslogik für EditMessageDialog.xaml
    /// </summary>
    public partial class EditMessageDialog : ThemedWindow
    {
        /// <summary>
        /// Set only by a successful save, so callers of DisplayDialog treat null as "nothing
        /// changed".
        /// </summary>
        private MessageModel Result = null;
        private readonly string OldMessageHash = string.Empty;

        private readonly Message Message;
        private readonly IRimHttpClient RimClient;

        public EditMessageDialog(Message message, IRimHttpClient client)
        {
            this.Message = message;
            this.RimClient = client;
            OldMessageHash = HashMessage(message.Text);

            InitializeComponent();

            TbMessage.Text = message.Text;
        }

        /// <summary>
        /// The digest bytes are turned into a string in the default encoding and are only compared
        /// for equality with OldMessageHash.
        /// </summary>
        private string HashMessage(string text)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                byte[] textToHash = Encoding.Default.GetBytes(text);
                byte[] result = md5.ComputeHash(textToHash);
                return Encoding.Default.GetString(result);
            }
        }

        public MessageModel DisplayDialog()
        {
            ShowDialog();

            return Result;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void ButtonSend_Click(object sender, RoutedEventArgs e)
        {
            // Texts longer than 4000 characters are refused before any save is tried; exactly 4000
            // passes.
            if (TbMessage.Text.Length > 4000)
            {
                DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("ChatErrorSavingMessageTooLong"));
                return;
            }
            else if (HashMessage(TbMessage.Text) == OldMessageHash)
            {
                // Unchanged text closes the dialog without saving, so Result stays null.
                Close();
                return;
            }

            // The indicator is shown before the await so it stays visible while the request runs,
            // and it is hidden again whatever the outcome.
            DpLoadingIndicator.Visibility = Visibility.Visible;

            if (this.Message.Id < 0 || !LibData.Service.ServiceWorker.GetInstance().IsOnline) // Id < 0 -> momentan offline editiert
            {
                this.Result = this.EditMessageLocal(this.Message, TbMessage.Text);
            }
            else
            {
                this.Result = await EditMessageAsync(this.Message.Id, TbMessage.Text);
            }

            DpLoadingIndicator.Visibility = Visibility.Collapsed;

            // A null result here means a missing local row or an exception caught in
            // EditMessageAsync; the dialog stays open so the user can retry or cancel.
            if (this.Result == null)
            {
                DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("ChatErrorSaveMessage"));
                return;
            }
            
            Close();
        }

        private MessageModel EditMessageLocal(Message message, string text)
        {
            var messageModel = message.ToMessageModel();
            messageModel.Text = text;
            messageModel.GeaendertAm = DateTime.Now;

            bool saveResult = SaveEditedMessage(messageModel);
            if (!saveResult)
                return null;

            return messageModel;
        }

        private bool SaveEditedMessage(MessageModel messageModel)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                // If no row with the model's id exists, the local edit fails and the caller shows
                // the save error.
                var record = context.Messages.Where(m => m.Id == messageModel.Id).SingleOrDefault();
                if (record == null)
                    return false;

                record.Text = messageModel.Text;
                record.Geaendert = DateTime.Now;

                context.Messages.Update(record);
                context.SaveChanges();

                return true;
            }
        }

        private async Task<MessageModel> EditMessageAsync(int id, string text)
        {
            try
            {
                return await RimClient.PatchMessage(id, text);
            }
            catch (Exception ex)
            {
                // The exception is logged and replaced by null, which the send handler reports to
                // the user.
                Logging.LogException("Fehler beim Bearbeiten der Message", LibData.Tools.Logging.LogLevel.Error, ex);
                return null;
            }
        }
    }
}
