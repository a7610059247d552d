using DevExpress.Xpf.Editors.Settings;
using LibData.Data.Settings;
using LibData.zendeNo.DAO;
using LibData.Service;
using LibData.Tools;
using Newtonsoft.Json;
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
        /// One entry in the three checked combo boxes. Id is a Gremium id, a Fraktion id, or, in
        /// the "Sonstige" box, the type key 9 or 8 itself. Fontstyle is set but not read here.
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
        /// The Loaded handler replaces these with fresh lists. The display-text handlers read Count
        /// when they run, so they see the loaded lists.
        /// </summary>
        List<FilterComboBoxItem> CbiGremien = new List<FilterComboBoxItem>();
        List<FilterComboBoxItem> CbiFraktionen = new List<FilterComboBoxItem>();
        List<FilterComboBoxItem> CbiSonstige = new List<FilterComboBoxItem>();

        public TermineFilterDialog()
        {
            // Subscribed before InitializeComponent so the handler is attached before the window
            // can load.
            Loaded += TermineFilterDialog_Loaded;
            InitializeComponent();

            DevExpress.Xpf.Core.ThemeManager.SetThemeName(this, 
                Application.TouchMode ? Application.DxThemeName + ";Touch" : Application.DxThemeName );

            // Touch mode makes the window 175 taller, the button row 70 high and the buttons as
            // wide as their text. Every row hidden later takes 55 off in touch mode and 22
            // otherwise.
            if (Application.TouchMode)
            {
                Height = Height + 175;
                RdButtons.Height = new GridLength(70);
                ButtonOk.Width = Double.NaN;
                ButtonCancel.Width = Double.NaN;
            }

            CbeGremien.CustomDisplayText += CbeGremien_CustomDisplayText;
            CbeFraktionen.CustomDisplayText += CbeFraktionen_CustomDisplayText;
            CbeSonstige.CustomDisplayText += CbeSonstige_CustomDisplayText;
        }

        private void CbeSonstige_CustomDisplayText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e)
        {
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
        /// The editor asks for text once per checked item. Only the last checked item gets text and
        /// the separator is cleared, so the box shows a single label. With no selection it shows
        /// "None".
        /// </summary>
        private void AdjustDisplayedComboboxText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e, int max)
        {
            var cb = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
            if (cb.EditValue == null)
            {
                e.DisplayText = Application.GetString("None");
                cb.SeparatorString = "";
                e.Handled = true;
            }
            else if (((System.Collections.IList)cb.EditValue).IndexOf(e.EditValue) == ((System.Collections.IList)cb.EditValue).Count - 1)
            {
                int n = ((System.Collections.IList)cb.EditValue).Count;
                // With max 5: one item shows its name, five show "All", two to four show
                // "Mehrere". With max 1, a single checked item shows "All".
                if (n == 1 && max > 1)
                {
                    e.DisplayText = ((FilterComboBoxItem)e.EditValue).Bezeichnung;
                }
                else if (n == max) // Alle Elmente in der Liste sind ausgewählt
                {
                    e.DisplayText = Application.GetString("All");
                }
                else if (n > 1)
                {
                    e.DisplayText = Application.GetString("Mehrere");
                }
                cb.SeparatorString = "";
            }
            else
            {
                // Items before the last show nothing, so their text does not add to the label.
                e.DisplayText = String.Empty;
            }
            e.Handled = true;
        }

        public void TermineFilterDialog_Loaded(object sender, RoutedEventArgs e)
        {
            DateTime bis;
            // A negative setting means no upper date limit. Example: 2 gives today plus 14 days.
            var woche = LibData.Data.Settings.SettingsManager.GetInteger(RichSetting.TerminRelevanterZeitraum);
            if (woche >= 0)
            {
                bis = DateTime.Today.AddDays(woche * 7);
            }
            else
            {
                bis = DateTime.MaxValue;
            }

            // welche Elemente von welchem Typ sind in den Terminen enthalten?
            var termintypen = Termin.GetTermineTypen(bis);

            using (var db = LibData.classes.Providers.RichDbContextProvider.CreateContext())
            {
                CbiGremien = new List<FilterComboBoxItem>();
                foreach (var g in db.Gremien.AsNoTracking()
                    .OrderBy(g => g.Gruppierung)
                    .ThenBy(g => g.Sortierung))
                {
                    // Only Gremien that occur in appointments under key 1 are listed. Fraktionen
                    // use key 2 below.
                    if (termintypen.ContainsKey(1) && termintypen[1].Contains(g.Id))
                    {
                        CbiGremien.Add(new FilterComboBoxItem(g.Id, g.Bezeichnung, "Normal"));
                    }
                }

                CbiFraktionen = new List<FilterComboBoxItem>();
                foreach (var f in db.Fraktionen.AsNoTracking()
                    .OrderBy(g => g.Gruppierung)
                    .ThenBy(g => g.Sortierung))
                {
                    if (termintypen.ContainsKey(2) && termintypen[2].Contains(f.Id))
                    {
                        CbiFraktionen.Add(new FilterComboBoxItem(f.Id, f.Bezeichnung, "Normal"));
                    }
                }
            }

            CbiSonstige = new List<FilterComboBoxItem>();
            // Sonstige entries use the type key as their Id, so their saved list holds 9 and 8
            // rather than record ids. Externe comes before Interne.
            if (termintypen.ContainsKey(9))
            {
                CbiSonstige.Add(new FilterComboBoxItem(9, Application.GetString("LocalAttachmentsExterne"), "Normal"));
            }
            if (termintypen.ContainsKey(8))
            {
                CbiSonstige.Add(new FilterComboBoxItem(8, Application.GetString("LocalAttachmentsInterne"), "Normal"));
            }

            // Each hidden row takes 22 (touch 55) off the height set in XAML.
            if (CbiSonstige.Count < 1)
            {
                SpSonstige.Visibility = Visibility.Collapsed;
                Height = Height - (Application.TouchMode ? 55 : 22);
            }

            // ist die Liste der eigenen Gremien gefüllt? Dann diese anwenden (Haken in der Filter-Checkbox setzen)
            if (LibData.Data.Settings.SettingsManager.GetInteger(RichSetting.TermineLaden_EigeneGremien_EigeneFraktionen) > 0)
            {
                // A value above 0 means checked. Both filter rows are hidden at once, so 44 (touch
                // 110) is two rows, whether or not the lists have entries.
                CbxEigene.IsChecked = true;
                SpGremienFilter.Visibility = Visibility.Collapsed;
                SpFraktionenFilter.Visibility = Visibility.Collapsed;
                Height = Height - (Application.TouchMode ? 110 : 44);
            }
            else
            {
                CbxEigene.IsChecked = false;
                if (CbiGremien.Count < 1)
                {
                    SpGremienFilter.Visibility = Visibility.Collapsed;
                    Height = Height - (Application.TouchMode ? 55 : 22);
                }
                else
                {
                    SpGremienFilter.Visibility = Visibility.Visible;
                }

                if (CbiFraktionen.Count < 1)
                {
                    SpFraktionenFilter.Visibility = Visibility.Collapsed;
                    Height = Height - (Application.TouchMode ? 55 : 22);
                }
                else
                {
                    SpFraktionenFilter.Visibility = Visibility.Visible;
                }
            }

            // The lists are bound before selections are restored, since SelectedItems receives the
            // same instances.
            CbeGremien.ItemsSource = CbiGremien;            
            CbeSonstige.ItemsSource = CbiSonstige;
            CbeFraktionen.ItemsSource = CbiFraktionen;

            // standardmäßig werden alle Gremientermine angezeigt
            try
            {
                // The setting lists the ids switched off. The default string means none are off,
                // so every entry is checked. Otherwise every entry not in the list is checked. A
                // list that parses empty leaves the box unchecked. Any exception, such as
                // unparsable JSON, checks every entry.
                String s = LibData.Data.Settings.SettingsManager.GetSetting(RichSetting.TermineLaden_GremienIDsAUS).Value;
                if (s.Equals(LibData.Data.Settings.SettingsManager.Defaults[RichSetting.TermineLaden_GremienIDsAUS]))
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
                Logging.Debug("Fehler beim Auswählen der selektierten Gremien: " + i.Message);
                foreach (FilterComboBoxItem g in CbiGremien)
                {
                    CbeGremien.SelectedItems.Add(g);
                }
            }

            // standardmäßig werden alle Fraktionstermine angezeigt
            try
            {
                // Same rule as for Gremien: the default string or an error checks all, an empty
                // parsed list checks none.
                String s = LibData.Data.Settings.SettingsManager.GetSetting(RichSetting.TermineLaden_FraktionenIDsAUS).Value;
                if (s.Equals(LibData.Data.Settings.SettingsManager.Defaults[RichSetting.TermineLaden_FraktionenIDsAUS]))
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
                Logging.Debug("Fehler beim Auswählen der selektierten Fraktionen: " + i.Message);
                foreach (FilterComboBoxItem f in CbiFraktionen)
                {
                    CbeFraktionen.SelectedItems.Add(f);
                }
            }

            // standardmäßig werden alle Sonstigen Termine angezeigt   
            try
            {
                // Same rule as for Gremien, applied to the type keys 9 and 8.
                String s = LibData.Data.Settings.SettingsManager.GetSetting(RichSetting.TermineLaden_SonstigeAUS).Value;
                if (s.Equals(LibData.Data.Settings.SettingsManager.Defaults[RichSetting.TermineLaden_SonstigeAUS]))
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
                Logging.Debug("Fehler beim Auswählen der selektierten Sonstigen Termine: " + i.Message);
                foreach (FilterComboBoxItem item in CbiSonstige)
                {
                    CbeSonstige.SelectedItems.Add(item);
                }
            }
        }

        private void Cbx_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only rows that have entries count, so checking and unchecking change Height by the
            // same amount. Example, not touch, both lists filled: 44.
            var hoeheComboboxen = (CbiGremien.Count > 0 ? (Application.TouchMode ? 55 : 22) : 0) + (CbiFraktionen.Count > 0 ? (Application.TouchMode ? 55 : 22) : 0);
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
            // Each saved list is the listed entries that are not checked, matched by Id. Hidden
            // boxes keep their checks and are saved too.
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
            // All four values are written while SaveLock is set. The lock is cleared before the
            // single Save call.
            LibData.Data.Settings.SettingsManager.SaveLock = true;

            // Einträge der ausgewählten Gremien aus der aktuellen Liste löschen
            if (gIDs.Count == 0)
            {
                // "Nothing switched off" is stored as the default, not "[]". On loading, the
                // default checks every entry while an empty list checks none.
                LibData.Data.Settings.SettingsManager.SetValue(RichSetting.TermineLaden_GremienIDsAUS, LibData.Data.Settings.SettingsManager.Defaults[RichSetting.TermineLaden_GremienIDsAUS]);
            }
            else
            {
                LibData.Data.Settings.SettingsManager.SetValue(RichSetting.TermineLaden_GremienIDsAUS, JsonConvert.SerializeObject(gIDs));
            }

            // Einträge der ausgewählten Fraktionen aus der aktuellen Liste löschen
            if (fIDs.Count == 0)
            {
                // Same default rule as for Gremien.
                LibData.Data.Settings.SettingsManager.SetValue(RichSetting.TermineLaden_FraktionenIDsAUS, LibData.Data.Settings.SettingsManager.Defaults[RichSetting.TermineLaden_FraktionenIDsAUS]);
            }
            else
            {
                LibData.Data.Settings.SettingsManager.SetValue(RichSetting.TermineLaden_FraktionenIDsAUS, JsonConvert.SerializeObject(fIDs));
            }

            // Einträge der ausgewählten Sonstigen Termine aus der aktuellen Liste löschen
            if (sonstigeIDs.Count == 0)
            {
                // Same default rule as for Gremien.
                LibData.Data.Settings.SettingsManager.SetValue(RichSetting.TermineLaden_SonstigeAUS, LibData.Data.Settings.SettingsManager.Defaults[RichSetting.TermineLaden_SonstigeAUS]);
            }
            else
            {
                LibData.Data.Settings.SettingsManager.SetValue(RichSetting.TermineLaden_SonstigeAUS, JsonConvert.SerializeObject(sonstigeIDs));
            }

            if (CbxEigene.IsChecked.Value)
            {
                // Stored as 1 or 0. The Loaded handler treats anything above 0 as checked.
                LibData.Data.Settings.SettingsManager.SetInteger(RichSetting.TermineLaden_EigeneGremien_EigeneFraktionen, 1);
            }
            else
            {
                LibData.Data.Settings.SettingsManager.SetInteger(RichSetting.TermineLaden_EigeneGremien_EigeneFraktionen, 0);
            }

            LibData.Data.Settings.SettingsManager.SaveLock = false;
            LibData.Data.Settings.SettingsManager.Save();
            // Raised after Save, so views that reload read the new settings.
            Broadcaster.Raise_UpdatedTermin(-1);
            DialogResult = true;
            Close();
        }
    }
}
