/*
 * Dialog that picks which Gremien, Fraktionen and other appointment types are shown, and keeps the
 * choice in settings. On Loaded it fills three combo lists from the providers, hides rows without
 * entries and shrinks the window, then selects items from the stored settings. The settings hold
 * the IDs of unselected items as a JSON array, or the default value when nothing is excluded, so
 * items added since the last save come up selected. The OK button writes these exclusion lists and
 * the own-only flag back, then sends TerminUpdatedMessage(-1).
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Xpf.Editors.Settings;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Providers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaction logic for TermineFilterDialog.xaml
    /// </summary>
    public partial class TermineFilterDialog
    {
        /// <summary>
        /// Entry in each combo box: ToString returns Bezeichnung, which the combo shows, and Id is
        /// what goes into the settings; every item built here gets the Fontstyle Normal.
        /// </summary>
        public class FilterComboBoxItem
        {
            public string Bezeichnung { get; set; }
            public string Fontstyle { get; set; }
            public int Id { get; set; }

            public FilterComboBoxItem(int i, string bez, string fs)
            {
                Id = i;
                Bezeichnung = bez;
                Fontstyle = fs;
            }

            public override string ToString()
            {
                return Bezeichnung;
            }
        }

        /// <summary>
        /// Empty until Loaded replaces them, so the display-text handlers see a count of 0 before
        /// that.
        /// </summary>
        List<FilterComboBoxItem> CbiGremien = new List<FilterComboBoxItem>();
        List<FilterComboBoxItem> CbiFraktionen = new List<FilterComboBoxItem>();
        List<FilterComboBoxItem> CbiSonstige = new List<FilterComboBoxItem>();

        private readonly ZendeNoSettingsProvider settings;
        private readonly IStringsProvider strings;
        private readonly IGremienProvider gremienProvider;
        private readonly IFraktionProvider fraktionProvider;
        private readonly ITermineProvider termineProvider;
        private readonly ILogger logger;
        private readonly IMessenger messenger;

        public TermineFilterDialog()
        {
            // All services come from the static App.ServiceProvider; GetRequiredService throws if
            // one is not registered.
            IServiceProvider services = App.ServiceProvider;
            settings = services.GetRequiredService<ZendeNoSettingsProvider>();
            strings = services.GetRequiredService<IStringsProvider>();
            gremienProvider = services.GetRequiredService<IGremienProvider>();
            fraktionProvider = services.GetRequiredService<IFraktionProvider>();
            termineProvider = services.GetRequiredService<ITermineProvider>();
            logger = services.GetRequiredService<ILogger>();
            messenger = services.GetRequiredService<IMessenger>();

            Loaded += TermineFilterDialog_Loaded;
            InitializeComponent();

            // Every row hidden later takes 22 off the height.
            CbeGremien.CustomDisplayText += CbeGremien_CustomDisplayText;
            CbeFraktionen.CustomDisplayText += CbeFraktionen_CustomDisplayText;
            CbeSonstige.CustomDisplayText += CbeSonstige_CustomDisplayText;
        }

        private void CbeSonstige_CustomDisplayText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e)
        {
            // Each handler passes its own list's item count as max, so All means every entry of
            // that list.
            AdjustDisplayedComboboxText(sender, e, CbiSonstige.Count);
        }

        private void CbeGremien_CustomDisplayText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e)
        {
            AdjustDisplayedComboboxText(sender, e, CbiGremien.Count);
        }

        private void CbeFraktionen_CustomDisplayText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e)
        {
            AdjustDisplayedComboboxText(sender, e, CbiFraktionen.Count);
        }

        /// <summary>
        /// e.EditValue is treated as one of the selected items in cb.EditValue. Only the last
        /// selected item gets text and the others get an empty string, and the separator is
        /// cleared, so the box shows a single summary. With max 5, one selected shows its
        /// Bezeichnung, three show Mehrere and five show All; with max 1 and one selected, n equals
        /// max and the text is All.
        /// </summary>
        private void AdjustDisplayedComboboxText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e, int max)
        {
            var cb = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
            if (cb.EditValue == null)
            {
                e.DisplayText = strings.GetString("None");
                cb.SeparatorString = "";
                e.Handled = true;
            }
            else if (((System.Collections.IList)cb.EditValue).IndexOf(e.EditValue) == ((System.Collections.IList)cb.EditValue).Count - 1)
            {
                // An empty selection list also reaches this branch, because IndexOf gives -1 and
                // Count - 1 is -1; with n 0 no case matches and the display text stays as it came.
                int n = ((System.Collections.IList)cb.EditValue).Count;
                if (n == 1 && max > 1)
                {
                    e.DisplayText = ((FilterComboBoxItem)e.EditValue).Bezeichnung;
                }
                else if (n == max) // Alle Elmente in der Liste sind ausgewählt
                {
                    e.DisplayText = strings.GetString("All");
                }
                else if (n > 1)
                {
                    e.DisplayText = strings.GetString("Mehrere");
                }
                cb.SeparatorString = "";
            }
            else
            {
                e.DisplayText = String.Empty;
            }
            e.Handled = true;
        }

        public void TermineFilterDialog_Loaded(object sender, RoutedEventArgs e)
        {
            DateTime? bis;
            // A negative week count passes null as the end date; otherwise weeks become days, so 2
            // gives today plus 14 days.
            var woche = settings.GetInt(RichSettingKey.TermineWochenVoraus);
            if (woche >= 0)
            {
                bis = DateTime.Today.AddDays(woche * 7);
            }
            else
            {
                bis = null;
            }

            // Only Gremien and Fraktionen that occur in appointments are listed.
            CbiGremien = gremienProvider.GetGremienWithTermine(bis)
                .Select(g => new FilterComboBoxItem(g.Id, g.Bezeichnung, "Normal")).ToList();
            CbiFraktionen = fraktionProvider.GetFraktionenWithTermine(bis)
                .Select(f => new FilterComboBoxItem(f.Id, f.Bezeichnung, "Normal")).ToList();

            // Other types come as (Id, name) pairs and are sorted by Id from highest to lowest.
            CbiSonstige = termineProvider.GetSonstigeTerminTypen(bis)
                .OrderByDescending(t => t.Item1)
                .Select(t => new FilterComboBoxItem(t.Item1, t.Item2, "Normal")).ToList();

            // Each hidden row takes 22 off the height set in XAML.
            if (CbiSonstige.Count < 1)
            {
                SpSonstige.Visibility = Visibility.Collapsed;
                Height = Height - 22;
            }

            // ist die Liste der eigenen Gremien gefüllt? Dann diese anwenden (Haken in der Filter-Checkbox setzen)
            if (settings.GetBoolean(RichSettingKey.TermineFilterNurEigene))
            {
                // Both filter rows are hidden at once, so 44 is two rows, whether or not the
                // lists have entries.
                CbxEigene.IsChecked = true;
                SpGremienFilter.Visibility = Visibility.Collapsed;
                SpFraktionenFilter.Visibility = Visibility.Collapsed;
                Height = Height - 44;
            }
            else
            {
                CbxEigene.IsChecked = false;
                // Rows are shown only for lists with entries, and each empty one takes 22 off, so
                // two empty lists also take 44 off as in the checked case.
                if (CbiGremien.Count < 1)
                {
                    SpGremienFilter.Visibility = Visibility.Collapsed;
                    Height = Height - 22;
                }
                else
                {
                    SpGremienFilter.Visibility = Visibility.Visible;
                }

                if (CbiFraktionen.Count < 1)
                {
                    SpFraktionenFilter.Visibility = Visibility.Collapsed;
                    Height = Height - 22;
                }
                else
                {
                    SpFraktionenFilter.Visibility = Visibility.Visible;
                }
            }

            // Sources are set after the visibility and height work and before any items are added
            // to SelectedItems, which takes the same item objects.
            CbeGremien.ItemsSource = CbiGremien;            
            CbeSonstige.ItemsSource = CbiSonstige;
            CbeFraktionen.ItemsSource = CbiFraktionen;

            // standardmäßig werden alle Gremientermine angezeigt
            try
            {
                // A stored value equal to the default means nothing is excluded, so every Gremium
                // is selected. Otherwise it is a JSON array of excluded IDs: with items 1, 2 and 3
                // and stored [2], items 1 and 3 are selected. An empty array selects nothing.
                String s = settings.GetValue(RichSettingKey.TermineFilterGremium);
                if (s.Equals(settings.Defaults[RichSettingKey.TermineFilterGremium]))
                {
                    foreach (FilterComboBoxItem g in CbiGremien)
                    {
                        CbeGremien.SelectedItems.Add(g);
                    }
                }
                else
                {
                    List<int> liste = JsonConvert.DeserializeObject<List<int>>(s);
                    if (liste.Count > 0)
                    {
                        foreach (FilterComboBoxItem g in CbiGremien)
                        {
                            if (!liste.Contains(g.Id))
                            {
                                CbeGremien.SelectedItems.Add(g);
                            }
                        }
                    }
                }

            }
            catch (Exception i)
            {
                // Any exception while reading or parsing, such as text that is not a JSON array or
                // that parses to null and fails at liste.Count, is logged at Debug level and every
                // Gremium is selected.
                logger.Debug(i, "Fehler beim Auswählen der selektierten Gremien");
                foreach (FilterComboBoxItem g in CbiGremien)
                {
                    CbeGremien.SelectedItems.Add(g);
                }
            }

            // standardmäßig werden alle Fraktionstermine angezeigt
            try
            {
                // Same rules as for Gremien: the default selects all, a JSON array excludes its
                // IDs, and any failure falls back to selecting all.
                String s = settings.GetValue(RichSettingKey.TermineFilterFraktionen);
                if (s.Equals(settings.Defaults[RichSettingKey.TermineFilterFraktionen]))
                {
                    foreach (FilterComboBoxItem f in CbiFraktionen)
                    {
                        CbeFraktionen.SelectedItems.Add(f);
                    }
                }
                else
                {
                    List<int> liste = JsonConvert.DeserializeObject<List<int>>(s);
                    if (liste.Count > 0)
                    {
                        foreach (FilterComboBoxItem f in CbiFraktionen)
                        {
                            if (!liste.Contains(f.Id))
                            {
                                CbeFraktionen.SelectedItems.Add(f);
                            }
                        }
                    }
                }
                
            }
            catch (Exception i)
            {
                logger.Debug(i, "Fehler beim Auswählen der selektierten Fraktionen");
                foreach (FilterComboBoxItem f in CbiFraktionen)
                {
                    CbeFraktionen.SelectedItems.Add(f);
                }
            }

            // standardmäßig werden alle Sonstigen Termine angezeigt   
            try
            {
                // Same scheme for the other types, matched on the Id taken from the first tuple
                // item.
                String s = settings.GetValue(RichSettingKey.TermineFilterSonstige);
                if (s.Equals(settings.Defaults[RichSettingKey.TermineFilterSonstige]))
                {
                    foreach (FilterComboBoxItem item in CbiSonstige)
                    {
                        CbeSonstige.SelectedItems.Add(item);
                    }
                }
                else
                {
                    List<int> liste = JsonConvert.DeserializeObject<List<int>>(s);
                    if (liste.Count > 0)
                    {
                        foreach (FilterComboBoxItem item in CbiSonstige)
                        {
                            if (!liste.Contains(item.Id))
                            {
                                CbeSonstige.SelectedItems.Add(item);
                            }
                        }
                    }
                }
                
            }
            catch (Exception i)
            {
                logger.Debug(i, "Fehler beim Auswählen der selektierten Sonstigen Termine");
                foreach (FilterComboBoxItem item in CbiSonstige)
                {
                    CbeSonstige.SelectedItems.Add(item);
                }
            }
        }

        private void Cbx_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Height of the filter rows that hold entries: 22 for each non-empty list, so 0, 22 or
            // 44. With 3 Gremien and no Fraktionen this is 22, so checking takes 22 off and
            // unchecking adds it back while only the Gremien row reappears.
            var hoeheComboboxen = (CbiGremien.Count > 0 ? 22 : 0) + (CbiFraktionen.Count > 0 ? 22 : 0);
            if (CbxEigene.IsChecked.Value)
            {
                SpGremienFilter.Visibility = Visibility.Collapsed;
                SpFraktionenFilter.Visibility = Visibility.Collapsed;
                Height -= (hoeheComboboxen);
            }
            else
            {
                SpGremienFilter.Visibility = (CbiGremien.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                SpFraktionenFilter.Visibility = (CbiFraktionen.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                Height += (hoeheComboboxen);
            }
        }

        /// <summary>
        /// OK- Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Collects the IDs of Gremien that are not selected, comparing by Id; the stored
            // setting is this exclusion list, not the selection.
            List<int> gIDs = new List<int>();
            foreach (var g in CbiGremien)
            {
                bool istEnthalten = false;
                foreach (var g2 in CbeGremien.SelectedItems)
                {
                    if (g.Id == ((FilterComboBoxItem)g2).Id)
                    {
                        istEnthalten = true;
                        break;
                    }
                }
                if (!istEnthalten)
                {
                    gIDs.Add(g.Id);
                }
            }

            // Same exclusion scan for Fraktionen.
            List<int> fIDs = new List<int>();
            foreach (var f in CbiFraktionen)
            {
                bool istEnthalten = false;
                foreach (var f2 in CbeFraktionen.SelectedItems)
                {
                    if (f.Id == ((FilterComboBoxItem)f2).Id)
                    {
                        istEnthalten = true;
                        break;
                    }
                }
                if (!istEnthalten)
                {
                    fIDs.Add(f.Id);
                }
            }

            // Same exclusion scan for the other types.
            List<int> sonstigeIDs = new List<int>();
            foreach (var f in CbiSonstige)
            {
                bool istEnthalten = false;
                foreach (var s in CbeSonstige.SelectedItems)
                {
                    if (f.Id == ((FilterComboBoxItem)s).Id)
                    {
                        istEnthalten = true;
                        break;
                    }
                }
                if (!istEnthalten)
                {
                    sonstigeIDs.Add(f.Id);
                }
            }
            // Einträge der ausgewählten Gremien aus der aktuellen Liste löschen
            if (gIDs.Count == 0)
            {
                // Nothing excluded stores the default value, which Loaded reads as select all;
                // otherwise the JSON array is stored, for example [4,9]. Leaving every item
                // unselected stores all IDs, which reloads with none selected.
                settings.SetValue(RichSettingKey.TermineFilterGremium, (string)settings.Defaults[RichSettingKey.TermineFilterGremium]);
            }
            else
            {
                settings.SetValue(RichSettingKey.TermineFilterGremium, JsonConvert.SerializeObject(gIDs));
            }

            // Einträge der ausgewählten Fraktionen aus der aktuellen Liste löschen
            if (fIDs.Count == 0)
            {
                settings.SetValue(RichSettingKey.TermineFilterFraktionen, (string)settings.Defaults[RichSettingKey.TermineFilterFraktionen]);
            }
            else
            {
                settings.SetValue(RichSettingKey.TermineFilterFraktionen, JsonConvert.SerializeObject(fIDs));
            }

            // Einträge der ausgewählten Sonstigen Termine aus der aktuellen Liste löschen
            if (sonstigeIDs.Count == 0)
            {
                settings.SetValue(RichSettingKey.TermineFilterSonstige, (string)settings.Defaults[RichSettingKey.TermineFilterSonstige]);
            }
            else
            {
                settings.SetValue(RichSettingKey.TermineFilterSonstige, JsonConvert.SerializeObject(sonstigeIDs));
            }

            // Stored flag that Loaded reads to tick the box and hide both filter rows.
            settings.SetBoolean(RichSettingKey.TermineFilterNurEigene, CbxEigene.IsChecked.Value);

            // Sent after the settings are stored, so views that reload read the new settings.
            messenger.Send(new TerminUpdatedMessage(-1));
            // Tells the caller of ShowDialog that the dialog was confirmed.
            DialogResult = true;
            Close();
        }
    }
}
