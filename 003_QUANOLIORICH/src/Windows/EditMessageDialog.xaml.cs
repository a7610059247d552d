/*
 * Modal editor for the text of one chat message. DisplayDialog blocks on ShowDialog and then
 * returns the saved MessageModel. It returns null when the user cancels, leaves the text
 * unchanged, or the save fails. On send, the text is checked for length and for change. A message
 * with a negative id, or any message while offline, is updated in the local database. Any other
 * message is patched through the HTTP client. A loading indicator is shown while the save runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;
using DevExpress.Xpf.Core;
using QUANOLIO_RICH.Database;
using RimHttpClient;
using RimHttpClient.Models.Chat;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using Serilog;

namespace QUANOLIO_RICH.Windows
{
    public partial class EditMessageDialog : ThemedWindow
    {
        /// <summary>
        /// Stays null unless a save succeeds. It is read after the window closes.
        /// </summary>
        private MessageModel? result;

        private readonly IRimHttpClient rimHttpClient = App.ServiceProvider.GetRequiredService<IRimHttpClient>();
        private readonly IDbContextFactory<RichDbContextBase> dbFactory = App.ServiceProvider.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        private readonly IStringsProvider strings = App.ServiceProvider.GetRequiredService<IStringsProvider>();
        private readonly IOnlineStatusService onlineStatusService = App.ServiceProvider.GetRequiredService<IOnlineStatusService>();

        private readonly ILogger logger = App.ServiceProvider.GetRequiredService<ILogger>();

        private readonly Message message;
        /// <summary>
        /// The starting text is kept so that sending unchanged text can close without any save.
        /// </summary>
        private readonly string oldMessageText;

        public EditMessageDialog(Message message)
        {
            this.message = message;
            oldMessageText = message.Text;

            InitializeComponent();

            TbMessage.Text = message.Text;
        }

        public MessageModel? DisplayDialog()
        {
            ShowDialog();
            return result;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void ButtonSend_Click(object sender, RoutedEventArgs e)
        {
            // Texts over 4000 characters are refused before any save, and the dialog stays open.
            if (TbMessage.Text.Length > 4000)
            {
                DXMessageBox.Show(strings.GetString("ChatErrorSavingMessageTooLong"));
                return;
            }

            // An unchanged text closes with a null result, so the caller sees no edit.
            if (TbMessage.Text == oldMessageText)
            {
                this.Close();
                return;
            }

            DpLoadingIndicator.Visibility = Visibility.Visible;

            if (message.Id < 0 || !onlineStatusService.IsOnline) // not yet on the server or offline: edit locally
            {
                result = EditMessageLocal(message, TbMessage.Text);
            }
            else
            {
                result = await EditMessageAsync(message.Id, TbMessage.Text);
            }

            DpLoadingIndicator.Visibility = Visibility.Collapsed;

            // On failure the window stays open, so the user can retry or cancel.
            if (result == null)
            {
                DXMessageBox.Show(strings.GetString("ChatErrorSaveMessage"));
                return;
            }

            this.Close();
        }

        private MessageModel? EditMessageLocal(Message message, string text)
        {
            // The message is copied into a model with the new text and the current time. Null is
            // returned when the database row is missing.
            var messageModel = message.ToMessageModel();
            messageModel.Text = text;
            messageModel.GeaendertAm = DateTime.Now;
            var success = SaveEditedMessage(messageModel);
            return success ? messageModel : null;
        }

        private bool SaveEditedMessage(MessageModel messageModel)
        {
            using var db = dbFactory.CreateDbContext();
            // SingleOrDefault yields null when no row has this id, which leads to false. It throws
            // if more than one row matches.
            var message = db.Messages.SingleOrDefault(m => m.Id == messageModel.Id);
            if (message == null)
            {
                return false;
            }
            // A null text is stored as an empty string.
            message.Text = messageModel.Text ?? "";
            message.Geaendert = DateTime.Now;
            db.Messages.Update(message);
            db.SaveChanges();
            return true;
        }

        /// <summary>
        /// Any exception from the patch is logged at debug level and turned into null. The click
        /// handler then shows the generic save error.
        /// </summary>
        private async Task<MessageModel?> EditMessageAsync(int id, string text)
        {
            try
            {
                var patchedMessage = await rimHttpClient.PatchMessage(id, text);
                return patchedMessage;
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Fehler beim Bearbeiten der Message");
                return null;
            }
        }
    }
}
