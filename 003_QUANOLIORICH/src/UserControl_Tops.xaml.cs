/*
 * Code-behind for a WPF control that shows a meeting and its agenda items. LoadTermin reads the
 * meeting and its related records from the database without change tracking and decides whether it
 * may be edited. It then installs a new TerminViewModel as the DataContext. The Loaded and
 * Unloaded handlers attach that view model to the broadcaster and detach it again. The remaining
 * handlers forward to the view model or open a button's context menu.
 */
using LibData.zendeNo.DAO;
using LibData.zendeNo.DAO.Enums;
using LibData.classes.Providers;
using LibData.Service;

using Microsoft.EntityFrameworkCore;

using QUANOLIO_RICH.DatenTransfer;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.I18nStrings;
using QUANOLIO_RICH.Menus.RichContextMenu;
using QUANOLIO_RICH.Steuerung;
using QUANOLIO_RICH.Utilities.WPF;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.Windows;
using QUANOLIO_RICH.Windows.Misc;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUANOLIO_RICH
{
    public partial class UserControl_Tops : UserControl
    {
        /// <summary>
        /// Detached copy of the last loaded meeting; null until LoadTermin has run.
        /// </summary>
        private Termin Termin;

        /// <summary>
        /// Yields -1 while no meeting has been loaded.
        /// </summary>
        public int TerminId => Termin?.Id ?? -1;

        public UserControl_Tops()
        {
            InitializeComponent();
            // The meeting's view model and its agenda items listen to broadcaster events only
            // while this control is loaded.
            Loaded += (s, e) => (DataContext as TerminViewModel)?.SubscribeBroadcaster();
            Unloaded += (s, e) => (DataContext as TerminViewModel)?.UnsubscribeBroadcaster();
        }

        /// <summary>
        /// Needs LoadTermin to have run first; otherwise the as-cast gives null and the call
        /// throws.
        /// </summary>
        public void UpdateAkten()
        {
            (DataContext as TerminViewModel).ReloadAkten();
        }

        /// <summary>
        /// Create ViewModel for Tops.
        /// </summary>
        /// <param name="termin">A Termin</param>
        public void LoadTermin(Termin termin)
        {
            // Only the id is used, so the meeting is always read again from the database and the
            // navigations already on the passed object are ignored.
            LoadTermin(termin.Id);
        }

        public void LoadTermin(int idTermin)
        {
            // Stays false when the service worker is offline or no matching task exists.
            bool editable = false;

            // The context is disposed at the end of this block, so every navigation the view model
            // needs must be eager-loaded by the Include chains below.
            using (var c = RichDbContextProvider.CreateContext())
            {
                // Each Include(t => t.Tops) starts a separate load path under the agenda items.
                // Single throws if no meeting, or more than one, has this id.
                Termin = c.Termine.AsNoTracking()
                                  .Include(t => t.Tops).ThenInclude(to => to.Vorgang).ThenInclude(v => v.Niederschrift)
                                  .Include(t => t.Tops).ThenInclude(to => to.Vorgang).ThenInclude(v => v.Akten)
                                  .Include(t => t.Tops).ThenInclude(to => to.Vorgang).ThenInclude(v => v.Genehmigungsvermerk).ThenInclude(g => g.Beschluss).ThenInclude(b => b.MediaMedias).ThenInclude(mm => mm.Anlage)
                                  .Include(t => t.Tops).ThenInclude(to => to.Vorlage).ThenInclude(m => m.MediaMedias).ThenInclude(mm => mm.Anlage)
                                  .Include(t => t.Tops).ThenInclude(to => to.Beschluss).ThenInclude(m => m.MediaMedias).ThenInclude(mm => mm.Anlage)
                                  .Include(t => t.Tops).ThenInclude(to => to.Anlage)
                                  .Include(t => t.Tops).ThenInclude(to => to.Akten)
                                  .Include(t => t.Tops).ThenInclude(to => to.Relations)
                                  .Include(t => t.Einladungen)
                                  .Include(t => t.Niederschriften)
                                  .Include(t => t.Anlagen)            //Einladungen und Anlagen für die Informationen im Header

                                  .Include(t => t.Akten)
                                  .ThenInclude(m => m.MediaKoerperschaften)

                                  .Include(t => t.Vorlagen)
                                  .ThenInclude(tm => tm.Media.MediaMedias)
                                  .ThenInclude(mm => mm.Anlage)

                                  .Include(t => t.Genehmigungsvermerke)
                                  .ThenInclude(g => g.Beschluss)
                                  .ThenInclude(b => b.MediaMedias)
                                  .ThenInclude(mm => mm.Anlage)
                                  .Single(t => t.Id == idTermin);

                // Editing needs both an online service worker and an unfinished task whose
                // parameters contain "id=" plus this meeting's id. A match followed by a further
                // digit, such as "id=123" for the id 12, does not count.
                string idKey = $"id={idTermin}";
                // && short-circuits, so the task query runs only when online. The coarse Contains
                // filter is part of the database query, while AsEnumerable moves the exact digit
                // check into memory, since EF Core cannot translate ContainsIdParameter.
                editable = LibData.Service.ServiceWorker.GetInstance(false).IsOnline
                           && c.RichTasks.Where(t => t.Done == null && t.Parameters.Contains(idKey))
                                         .Select(t => t.Parameters)
                                         .AsEnumerable()
                                         .Any(p => ContainsIdParameter(p, idKey));
            }
            // Replacing the DataContext rebinds the whole control to the freshly loaded meeting;
            // the old view model lets go of its broadcaster events first.
            (DataContext as TerminViewModel)?.UnsubscribeBroadcaster();
            DataContext = new TerminViewModel(Termin, editable);
        }

        /// <summary>
        /// Case-insensitive search for key not followed by a digit. With key "id=12", "id=123"
        /// gives false, but "id=123;id=12;" gives true at the second match.
        /// </summary>
        private static bool ContainsIdParameter(string parameters, string key)
        {
            if (parameters == null)
                return false;
            // Restarting at i + 1 also finds overlapping occurrences.
            for (int i = parameters.IndexOf(key, StringComparison.OrdinalIgnoreCase); i >= 0;
                 i = parameters.IndexOf(key, i + 1, StringComparison.OrdinalIgnoreCase))
            {
                int end = i + key.Length;
                // A match that ends the string counts as complete.
                if (end == parameters.Length || !char.IsDigit(parameters[end]))
                    return true;
            }
            return false;
        }

        private void AddAttachmentButton_Clicked(object sender, RoutedEventArgs e)
        {
            // Assumes the handler is attached only to Buttons that carry a ContextMenu.
            Button btn = (Button)sender;
            // A WPF context menu does not open on a left click by itself, so it is anchored to the
            // button and opened here.
            btn.ContextMenu.PlacementTarget = (Button)sender;
            btn.ContextMenu.IsOpen = true;
        }

        private void TerminUpdateClick(object sender, RoutedEventArgs e)
        {
            (DataContext as TerminViewModel).InitiateUpdate();
        }
    }
}
