/*
 * Collects a contact name, email, comment and log files, and sends them as feedback either to the
 * administration (through the RIM client) or to the manufacturer (through the S24 client). The
 * send handler validates the fields, locks the UI and builds one anonymous payload from
 * GatherInformation. In administration mode it tries RIM first and offers the S24 route if that
 * fails. GatherInformation relies on GetTenantInformation and GatherLogFiles, which both select
 * tenants with the same filter: every tenant when sending to the manufacturer with the checkbox
 * cleared, otherwise only the current tenant. The dialog is its own DataContext, so SendLogsTo and
 * CbCurrentTenantOnlyVisibility are read by XAML bindings.
 */
using DevExpress.Xpf.Core;
using LibData.classes.Providers;
using LibData.classes.tools;
using LibData.classes.tools.models;
using LibData.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;

namespace QUANOLIO_RICH.windows.dialogs
{
    /// <summary>
    /// Interaktionslogik für SendLogFilesDialog.xaml
    /// </summary>
    public partial class SendLogFilesDialog : ThemedWindow
    {
        private readonly int CurrentTenantId;
        /// <summary>
        /// Chooses the destination: true sends to the administration via RIM, false sends to the
        /// manufacturer via S24.
        /// </summary>
        private readonly bool ToAdmininstration;

        public string SendLogsTo
        {
            get
            {
                if (ToAdmininstration)
                    return LibData.classes.av_localization.Application.GetString("FeedbackSendLogToAdministration");
                else
                    return LibData.classes.av_localization.Application.GetString("FeedbackSendLogToManufacturer");
            }
        }

        /// <summary>
        /// The checkbox is hidden in administration mode because the tenant filter ignores it there
        /// and always picks just the current tenant.
        /// </summary>
        public Visibility CbCurrentTenantOnlyVisibility
        {
            get
            {
                if (ToAdmininstration)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public SendLogFilesDialog(int currentTenantId, bool toAdmininstration)
        {
            this.CurrentTenantId = currentTenantId;
            this.ToAdmininstration = toAdmininstration;
            this.InitializeComponent();
            DataContext = this; // für Binding benötigt
        }

        public void DisplayDialog()
        {
            ShowDialog();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void ButtonSend_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckFieldsAndShowErrorMessages())
                return;

            // The fields and buttons are disabled while sending so a second click cannot start a
            // parallel send; every path that keeps the dialog open or closes it early re-enables
            // them.
            DpLoadingIndicator.Visibility = Visibility.Visible;
            SpFields.IsEnabled = false;
            SpButtons.IsEnabled = false;

            object information = GatherInformation();

            bool success;

            if (ToAdmininstration)
            {
                success = await ExecuteSendFeedbackRIM(information);
                if (!success)
                {
                    // If the RIM send fails, the user may send the same payload to S24 instead;
                    // answering No closes the dialog without any success or error message.
                    if (DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("FeedbackSendenFehlerAdministration"), LibData.classes.av_localization.Application.GetString("Error"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        success = await ExecuteSendFeedback(information);
                    else
                    {
                        DpLoadingIndicator.Visibility = Visibility.Collapsed;
                        SpFields.IsEnabled = true;
                        SpButtons.IsEnabled = true;
                        Close();
                        return;
                    }
                }
            }
            else
            {
                success = await ExecuteSendFeedback(information);
            }

            // success comes from RIM in administration mode, or from S24 after a fallback or in
            // manufacturer mode.
            if (success)
            {
                DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("FeedbackSendenErfolg"));
                Close();
            }
            else
            {
                // On failure the dialog stays open with the fields re-enabled so the user can try
                // again.
                DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("FeedbackSendenFehler"));
                DpLoadingIndicator.Visibility = Visibility.Collapsed;
                SpFields.IsEnabled = true;
                SpButtons.IsEnabled = true;
            }
        }

        private async Task<bool> ExecuteSendFeedback(object information)
        {
            try
            {
                var result = await S24HttpClientProvider.GetClient().SendFeedback(information);
                // S24 reports failure through result.Success and a Reason, which is only logged at
                // debug level here.
                if (result.Success)
                    return true;
                else
                {
                    Logging.Debug("Feler beim Senden des Feedbacks an S24: " + result.Reason);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException("Fehler beim Senden des Feebacks an S24", LibData.Tools.Logging.LogLevel.Error, ex);
                return false;
            }
        }

        private async Task<bool> ExecuteSendFeedbackRIM(object information)
        {
            try
            {
                // For RIM, completing without an exception counts as success; the returned value
                // is not inspected.
                await RimHttpClientProvider.GetClient().SendFeedback(information);
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogException("Fehler beim Senden des Feebacks ans RIM", LibData.Tools.Logging.LogLevel.Error, ex);
                return false;
            }
        }

        private bool CheckFieldsAndShowErrorMessages()
        {
            // Checks run in order and stop at the first problem: name, email presence, email
            // syntax, then the optional comment.
            if (TbName.Text == string.Empty)
            {
                DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("FeedbackFrageName"), LibData.classes.av_localization.Application.GetString("SendLogFiles"));
                return false;
            }
            else if (TbEmail.Text == string.Empty)
            {
                DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("FeedbackFrageEmail"), LibData.classes.av_localization.Application.GetString("SendLogFiles"));
                return false;
            }
            else
            {
                bool isError = false;
                MailAddress emailAddress = null;
                try
                {
                    emailAddress = new MailAddress(TbEmail.Text);
                }
                catch
                {
                    isError = true;
                }

                if (isError || emailAddress.Address != TbEmail.Text)
                {
                    DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("FeedbackInvalidEmailAddress"), LibData.classes.av_localization.Application.GetString("SendLogFiles"));
                    return false;
                }
                else if (TbMessage.Text == string.Empty)
                {
                    // An empty comment is allowed only if the user confirms with Yes.
                    if (DXMessageBox.Show(LibData.classes.av_localization.Application.GetString("FeedbackFrageKommentar"), LibData.classes.av_localization.Application.GetString("SendLogFiles"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private List<Dictionary<string, string>> GatherLogFiles()
        {
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

            // && binds tighter than ||, so a tenant is taken if (checkbox cleared and not
            // administration) or its id is the current one. With ToAdmininstration true, only the
            // current tenant passes.
            foreach (TenantModel t in TenantsList.Instance.Where(t => (CbCurrentTenantOnly.IsChecked.Value == false) && (ToAdmininstration == false) || t.Id == CurrentTenantId))
            {
                try
                {
                    // The tenant log file name is "tenant_" plus the tenant's GetPath() value plus
                    // ".log", inside the common log directory.
                    string name = "tenant_" + t.GetPath() + ".log";
                    string logFile = Path.Combine(LibData.zendeNo.SC.DataPathLog, name);
                    if (File.Exists(logFile))
                    {
                        // Each file becomes a name plus Base64 content entry, so the files travel
                        // inside the feedback payload.
                        Dictionary<string, string> d = new Dictionary<string, string>()
                        {
                            { "content", Convert.ToBase64String(File.ReadAllBytes(logFile)) },
                            { "name", name }
                        };
                        result.Add(d);
                    }
                    else
                        Logging.Debug("Fehler beim Ermitteln der Log-Datei " + logFile + ". Die Datei existiert nicht.");
                }
                catch (Exception ex)
                {
                    // The catch is inside the loop, so a file that cannot be read is logged and
                    // skipped without dropping the other tenants' logs.
                    Logging.LogException("Fehler beim Ermitteln der Log-Dateien", LibData.Tools.Logging.LogLevel.Error, ex);
                }
            }

            // Winrich.log
            const string winrichLog_name = "winrich.log";
            // The application log is appended after the tenant logs, whatever tenant selection
            // applies.
            string winrichLog_filePath = Path.Combine(LibData.zendeNo.SC.DataPathLog, winrichLog_name);
            try
            {
                if (File.Exists(winrichLog_filePath))
                {
                    Dictionary<string, string> d = new Dictionary<string, string>()
                        {
                            { "content", Convert.ToBase64String(File.ReadAllBytes(winrichLog_filePath)) },
                            { "name", winrichLog_name }
                        };
                    result.Add(d);
                }
                else
                    Logging.Debug("Fehler beim Ermitteln der Log-Datei " + winrichLog_filePath + ". Die Datei existiert nicht.");
            }
            catch (Exception ex)
            {
                Logging.LogException("Fehler beim Ermitteln der Log-Datei " + winrichLog_filePath, LibData.Tools.Logging.LogLevel.Error, ex);
            }

            return result;
        }

        internal class TenantInformation
        {
            /// <summary>
            /// Each field holds either a single tenant's value or a comma-joined list prefixed with
            /// tenant ids, as built by GetTenantInformation.
            /// </summary>
            public string UserNames = string.Empty;
            public string LicenseNames = string.Empty;
            public string RimVersions = string.Empty;

            public TenantInformation(string userNames, string licenseNames, string rimVersions)
            {
                UserNames = userNames;
                LicenseNames = licenseNames;
                RimVersions = rimVersions;
            }
        }


        private object GatherInformation()
        {
            TenantInformation tenantInfo = GetTenantInformation();

            // The member names of this anonymous object become the payload field names; the
            // memory, platform, heap size and video card fields are always sent empty.
            var d = new
            {
                sender = TbEmail.Text,
                kundenname = TbName.Text,
                usernames = tenantInfo.UserNames,
                lizenzen = tenantInfo.LicenseNames,
                kommentar = TbMessage.Text,
                app = LibData.classes.av_localization.Application.AppName,
                appversion = LibData.zendeNo.SC.Version,
                frontendos = Environment.OSVersion.Platform.ToString(),
                frontendosdescription = System.Runtime.InteropServices.RuntimeInformation.OSDescription,
                frontendosmemory = string.Empty,
                icirimversion = tenantInfo.RimVersions,
                frontendosplatform = string.Empty,
                frontendosheapsize = string.Empty,
                frontendvideocard = string.Empty,
                resolution = GetScreenResolutions(),
                logfiles = GatherLogFiles()
            };

            return d;
        }

        private string GetScreenResolutions()
        {
            var result = "";

            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                // Each screen adds "WxH; ". For two screens of 1920x1080 and 1280x1024, this
                // builds "1920x1080; 1280x1024; ".
                result += $"{screen.Bounds.Width}x{screen.Bounds.Height}; ";
            }

            // The last two characters, the trailing "; ", are removed, giving "1920x1080;
            // 1280x1024".
            return result.Substring(0, result.Length - 2);
        }

        private TenantInformation GetTenantInformation()
        {
            // Uses the same selection as GatherLogFiles, so the reported users, licenses and
            // versions match the attached logs.
            var targetTenants = TenantsList.Instance.Where(t => (CbCurrentTenantOnly.IsChecked.Value == false) && (ToAdmininstration == false) || t.Id == CurrentTenantId).ToArray();

            // tenant login (richTenantUser), licensename and RIM version
            string tenantUsernames;
            string tenantLicenseNames = string.Empty;
            string rimVersions = string.Empty;

            // A single tenant is reported with plain values; missing Info or missing keys leave
            // the license and version strings empty.
            if (targetTenants.Count() == 1)
            {
                // nur ein Mandant
                var t = targetTenants[0];
                tenantUsernames = t.Login;

                if (t.Info != null)
                {
                    if (t.Info.ContainsKey("lizenzName"))
                        tenantLicenseNames = t.Info["lizenzName"];
                    if (t.Info.ContainsKey("rimVersion"))
                        rimVersions = t.Info["rimVersion"];
                }
            }
            else
            {
                // For several tenants, each entry is prefixed with the tenant id, for example "(3)
                // anna, (7) ben". Tenants without the Info key are left out of the license and
                // version lists. An empty selection also ends up here and yields empty strings.
                tenantUsernames = string.Join(", ", targetTenants.Select(t => $"({t.Id}) {t.Login}"));
                tenantLicenseNames = string.Join(", ", targetTenants.Where(t => t.Info != null && t.Info.ContainsKey("lizenzName")).Select(t => $"({t.Id}) {t.Info["lizenzName"]}"));
                rimVersions = string.Join(", ", targetTenants.Where(t => t.Info != null && t.Info.ContainsKey("rimVersion")).Select(t => $"({t.Id}) {t.Info["rimVersion"]}"));
            }
            return new TenantInformation(tenantUsernames, tenantLicenseNames, rimVersions);
        }
    }
}
