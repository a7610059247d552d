/*
 * Lists the newest note channels and opens either their messages or the object they originated
 * from. Loading reads the NotizenUebersichtAnzahl setting as a count, fetches that many channel
 * objects through Channels.GetNewest and binds them to IcChannelObjects. A load runs on
 * construction, on refresh, and after the settings dialog only if the count changed. Each load is
 * wrapped in the main window's loading indicator. The object button dispatches on the numeric
 * TypHerkunft code: it either runs the event command directly, loads a Top with its Vorgang graph
 * for the Vorgang command, or locates a news item by attachment id for the news command.
 */
using LibData.classes;
using LibData.Controls;
using LibData.Data.Settings;
using LibData.zendeNo.DAO;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.AppCmds;
using QUANOLIO_RICH.classes;
using QUANOLIO_RICH.classes.utils;
using QUANOLIO_RICH.windows.dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static LibData.zendeNo.DAO.Channel;
using static LibData.Tools.Logging;
using static QUANOLIO_RICH.classes.utils.Channels;
using static QUANOLIO_RICH.classes.utils.News;

namespace QUANOLIO_RICH
{
    public partial class UserControl_NotizenUebersicht : UserControl
    {
        /// <summary>
        /// Replaced wholesale on each load rather than mutated; it is a plain List, so the view
        /// only updates because ItemsSource is reassigned.
        /// </summary>
        private List<OverviewChannelObject> ChannelObjects = new List<OverviewChannelObject>();

        public UserControl_NotizenUebersicht()
        {
            InitializeComponent();
            LoadChannelObjects();
        }

        /// <summary>
        /// Declared async void so the constructor can start it without awaiting. Every exception is
        /// therefore caught and logged here, because nothing up the call chain could observe it.
        /// </summary>
        private async void LoadChannelObjects()
        {
            try
            {
                Application.MainWindowInstance.EnableLoadingIndicator();
                ChannelObjects = await Channels.GetNewest(SettingsManager.GetInteger(RichSetting.NotizenUebersichtAnzahl));
                // Assigning a new list each time forces the items control to rebind completely.
                IcChannelObjects.ItemsSource = ChannelObjects;
            }
            catch (Exception ex)
            {
                Logging.LogException("Fehler beim Laden der Notizenübersicht", LogLevel.Critical, ex, true);
            }
            finally
            {
                // Runs on success and failure alike, so the indicator is never left enabled.
                Application.MainWindowInstance.DisableLoadingIndicator();
            }
        }

        private void OpenChannel_Click(object sender, RoutedEventArgs e)
        {
            var channelObject = (OverviewChannelObject)((Controls.ClickableRow)sender).Tag;
            // Converts the numeric TypHerkunft through its string form. For example, 200 becomes
            // "200" and parses to the TypHerkunftValue whose value is 200; Enum.Parse accepts
            // numeric strings even when no named member matches.
            TypHerkunftValue herkunft = (TypHerkunftValue)Enum.Parse(typeof(TypHerkunftValue), channelObject.TypHerkunft.ToString());

            OpenMessagesCmdParameters para = new OpenMessagesCmdParameters(channelObject.IdHerkunft, channelObject.Id, herkunft, channelObject.ObjectName, channelObject.IdMessage, isNote: true);

            Commands.OpenMessagesCmd.Execute(para, this);
        }

        private void OpenSettings_Click(object sender, RoutedEventArgs e)
        {
            // The count is captured before the dialog so that an Ok with an unchanged count skips
            // the reload.
            var notizAnzahl = SettingsManager.GetInteger(RichSetting.NotizenUebersichtAnzahl);
            var dialog = new NotizenUebersichtSettingsDialog();
            if (dialog.DisplayDialog() == ModalResult.Ok)
            {
                if (SettingsManager.GetInteger(RichSetting.NotizenUebersichtAnzahl) != notizAnzahl)
                {
                    LoadChannelObjects();
                }
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            LoadChannelObjects();
        }

        private void OpenObject_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the bound row object.
            var co = (OverviewChannelObject)((Button)sender).Tag;

            // The context is disposed when the method returns. The queries use AsNoTracking, so
            // the loaded entities are handed to the commands detached.
            using var context = Providers.RichDbContextProvider.CreateContext();

            // Codes 200, 205 and 505 load the same Top graph but match IdHerkunft against
            // Idsitzung, Iditsitzung and Idtop respectively. Any code without a case does nothing.
            switch (co.TypHerkunft)
            {
                case 100:
                    Commands.OpenEventCmd.Execute(co.IdHerkunft, this);
                    break;
                case 200:
                    // SingleOrDefault throws if more than one Top matches Idsitzung. The 505
                    // branch uses FirstOrDefault, so duplicates there resolve to the first row.
                    var sitzungTop = context.Tops
                        .AsNoTracking()
                        .Include(t => t.Termin)
                        .Include(t => t.Vorgang)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Vorlage)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Niederschrift)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Vorlagen)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Beratungsfolge)
                        .ThenInclude(b => b.Beschluss)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Genehmigungsvermerk)
                        .ThenInclude(g => g.Beschluss)
                        .SingleOrDefault(t => t.Idsitzung == co.IdHerkunft);
                    // When no Top matches, nothing is opened and no message is shown.
                    if (sitzungTop != null)
                    {
                        Commands.OpenVorgangCmd.Execute(new OpenVorgangCmdParameters(sitzungTop.Vorgang, sitzungTop), this);
                    }
                    break;
                case 205:
                    var tops = context.Tops
                        .AsNoTracking()
                        .Include(t => t.Termin)
                        .Include(t => t.Vorgang)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Vorlage)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Niederschrift)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Vorlagen)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Beratungsfolge)
                        .ThenInclude(b => b.Beschluss)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Genehmigungsvermerk)
                        .ThenInclude(g => g.Beschluss)
                        .SingleOrDefault(t => t.Iditsitzung == co.IdHerkunft);
                    if (tops != null)
                    {
                        Commands.OpenVorgangCmd.Execute(new OpenVorgangCmdParameters(tops.Vorgang, tops), this);
                    }
                    break;
                case 505:
                    var top = context.Tops
                        .AsNoTracking()
                        .Include(t => t.Termin)
                        .Include(t => t.Vorgang)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Vorlage)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Niederschrift)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Vorlagen)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Beratungsfolge)
                        .ThenInclude(b => b.Beschluss)
                        .Include(t => t.Vorgang)
                        .ThenInclude(v => v.Genehmigungsvermerk)
                        .ThenInclude(g => g.Beschluss)
                        .FirstOrDefault(t => t.Idtop == co.IdHerkunft);
                    if (top != null)
                    {
                        Commands.OpenVorgangCmd.Execute(new OpenVorgangCmdParameters(top.Vorgang, top), this);
                    }
                    break;
                case 900:
                    // Finds the news item that owns an attachment whose Id equals IdHerkunft.
                    // SingleOrDefault throws if two items share such an attachment.
                    var newItem = context.NewsItems
                        .AsNoTracking()
                        .SingleOrDefault(n => n.Anlagen.Select(a => a.Id).Contains(co.IdHerkunft));
                    if (newItem != null)
                    {
                        // A default KeyValuePair has a null Value, so an empty GetNews result
                        // leaves the check below false.
                        var news = new KeyValuePair<string, List<NewsContainer>>();
                        // IdKategorie below 90 queries NewsType.News; 90 and above query
                        // Downloads. For example, 89 selects News and 90 selects Downloads.
                        if (newItem.IdKategorie < 90)
                        {
                            news = News.GetNews(NewsType.News, newItem.Id).FirstOrDefault();
                        }
                        else
                        {
                            news = News.GetNews(NewsType.Downloads, newItem.Id).FirstOrDefault();
                        }

                        if (news.Value != null && news.Value.Count > 0)
                        {
                            // Only the first container of the first returned group is opened.
                            Commands.OpenNewsCmd.Execute(news.Value.FirstOrDefault(), this);
                        }
                    }
                    break;
            }
        }
    }
}
