/*
 * Shows the RichLogs activity log from a chosen start date and hh:mm time, one page of 1000 rows
 * at a time, and can write the whole log to a text file. ShowProtokoll checks the time, hides the
 * result panels and queries the database on a background thread into ProtokollListe. That thread
 * then returns control to the UI thread, where LoadProtokollFinished shows the first page.
 * loadRangeOfProtocolRows cuts one page out of ProtokollListe and updates the paging text and
 * buttons, and the back and forward handlers move _currentOffset by one page.
 */
using LibData;
using LibData.classes;
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaktionslogik für UserControl_Protokoll.xaml
    /// </summary>
    public partial class UserControl_Protokoll : UserControl
    {
        /// <summary>
        /// Set on the background thread to the size of ProtokollListe and read by the paging code
        /// on the UI thread after the dispatcher callback.
        /// </summary>
        private int _totalRowCount;
        private int _rowsPerPage;
        private int _currentOffset;
        

        /// <summary>
        /// Each search creates a new thread, and this field holds only the most recent one.
        /// </summary>
        Thread LoadProtokollThread;

        /// <summary>
        /// The complete query result, kept in memory; paging only slices this list and never
        /// queries the database again.
        /// </summary>
        private List<ProtokollItem> ProtokollListe;

        /// <summary>
        /// Signature of the UI-thread callback that the loader thread calls through
        /// Dispatcher.Invoke once loading succeeds.
        /// </summary>
        private delegate void LoadProtokollFinishedDel();

        public UserControl_Protokoll()
        {
            InitializeComponent();

            // The default filter starts 182 days before now.
            DpDateFrom.SelectedDate = DateTime.Now.AddDays(-182);
            _rowsPerPage = 1000;
            _currentOffset = 0;
            // Stays hidden until a first load has filled ProtokollListe, because paging has
            // nothing to work on before then.
            PageNavigation.Visibility = Visibility.Hidden;
        }

       

    
        private void TbxUhrzeit_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Enter)
            {
                ShowProtokoll();
            }
        }

        private void BtnAuswahl_Click(object sender, RoutedEventArgs e)
        {
            ShowProtokoll();
        }

        private void ShowProtokoll()
        {
            #region regex prufen

            // The pattern is anchored, so only text of the exact form "hh:mm" reaches the split
            // check below.
            if (!Regex.IsMatch(Convert.ToString(TbxUhrzeit.Text), @"^\d\d:\d\d$"))
            {
                // Text that does not match the anchored pattern, such as "7:30", is replaced, so
                // the query then starts at midnight of the chosen day.
                TbxUhrzeit.Text = "00:00";
            }
            else
            {
                string[] tmptime = Convert.ToString(TbxUhrzeit.Text).Split(':');
                // "24:10" matches the pattern but has hours above 23, so it is also reset to
                // "00:00".
                if ((tmptime.Length < 2) || (Convert.ToInt32(tmptime[0]) > 23) || (Convert.ToInt32(tmptime[1]) > 59))
                {
                    TbxUhrzeit.Text = "00:00";
                }
            }

            #endregion

            // Convert.ToDateTime turns a null SelectedDate into DateTime.MinValue, so a cleared
            // picker filters from 0001-01-01.
            string datum = Convert.ToDateTime(DpDateFrom.SelectedDate).ToString("yyyy-MM-dd");

            // The date and time are read here on the UI thread, because the loader thread only
            // captures these strings and does not touch the controls.
            string time = TbxUhrzeit.Text;


            PageNavigation.Visibility = Visibility.Hidden;
            // AP Anzeige
            APHeader.Visibility = Visibility.Hidden;
            APBody.Visibility = Visibility.Hidden;
            DpAP.Visibility = Visibility.Hidden;

            Ladeanzeige.Visibility = Visibility.Visible;
            LoadProtokollThread = new Thread(delegate ()
            {
                try
                {
                using (RichDbContextBase RDBC = RichDbContextProvider.CreateContext())
                {
                    // Joins the date and the "HH:mm" text and parses them with the matching
                    // pattern, keeps the entries strictly after that moment, and sorts them newest
                    // Id first.
                    ProtokollListe = RDBC.RichLogs.Where(l => l.Date > Utils.ParseDate(datum + " " + time, "yyyy-MM-dd HH:mm"))
                        .OrderByDescending(l => l.Id)
                        .Select(l => new ProtokollItem(l))
                        .ToList();

                    _totalRowCount = ProtokollListe.Count;
                }
                }
                catch (Exception)
                {
                    // After a failure only the loading indicator is hidden: the panels stay hidden
                    // and no message is shown.
                    Dispatcher.Invoke(new Action(() => Ladeanzeige.Visibility = Visibility.Hidden));
                    return;
                }

                // Load fertig => Anzeige Hauptthread Zeit
                Dispatcher.Invoke(new LoadProtokollFinishedDel(LoadProtokollFinished));
            });
            LoadProtokollThread.Start();
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher, so it can bind the first page and show the
        /// panels directly.
        /// </summary>
        private void LoadProtokollFinished()
        {
            loadRangeOfProtocolRows(0);

            Ladeanzeige.Visibility = Visibility.Hidden;

            // AP Anzeige
            APHeader.Visibility = Visibility.Visible;
            APBody.Visibility = Visibility.Visible;
            DpAP.Visibility = Visibility.Visible;
            PageNavigation.Visibility = Visibility.Visible;
        }

        private void loadRangeOfProtocolRows(int fromRow, bool takeAll = false)
        {
            // The 1-based number of the last row shown: with 2500 rows and fromRow 2000, Min(2500,
            // 3000) gives 2500.
            int nextRange = Math.Min(_totalRowCount, fromRow + _rowsPerPage);

            //Ausgabe der Protokollzeilen
            List<ProtokollItem> showRows = null;

            // takeAll binds the whole list instead of one page.
            if (takeAll)
            {
                showRows = ProtokollListe;
            }
            else
            {
                showRows =
                ProtokollListe.AsEnumerable()
                    .Select(r => r)
                    .Skip(fromRow)
                    .Take(_rowsPerPage).ToList();

            }

            IcProtokoll.ItemsSource = showRows;
            _currentOffset = fromRow;

            #region paging elemente aktuallisieren

            // Because fromRow is never negative, nextRange is 0 only when the result is empty.
            if (nextRange == 0)
            {
                PagingInfoText.Text = Application.GetString("ActivityProtocolEntriesNone");
            }
            else
            {
                // For example, fromRow 1000 with 2500 rows gives the text "... 1001 bis 2000".
                PagingInfoText.Text = Application.GetString("ActivityProtocolEntries") + (fromRow + 1) + " " + Application.GetString("bis") + " " + nextRange;
            }

            //Back Knopf anzeigen, wenn nicht erste Seite, sonst ausblenden
            if (fromRow == 0)
            {
                ProtokollButtonBack.Visibility = Visibility.Hidden;
            }
            else
            {
                ProtokollButtonBack.Visibility = Visibility.Visible;
            }

            //Forward Knopf anzeigen wenn nicht letzte Seite sonst ausblenden
            if (fromRow + _rowsPerPage >= _totalRowCount)
            {
                // With 2500 rows, fromRow 2000 plus 1000 is at least 2500, so this is the last
                // page; with exactly 1000 rows the first page is already the last.
                ProtokollButtonForward.Visibility = Visibility.Hidden;
            }
            else
            {
                ProtokollButtonForward.Visibility = Visibility.Visible;
            }

            #endregion
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            int newPos = _currentOffset - _rowsPerPage;
            newPos = Math.Max(newPos, 0); // nicht negativ, wenn pagesize umgestellt wird z.B.
            loadRangeOfProtocolRows(Convert.ToInt32(newPos));
        }

        private void BtnForward_Click(object sender, RoutedEventArgs e)
        {
            int newPos = 0;
            // On the last page the offset stays the same, so the current page is loaded again
            // instead of moving past the end.
            if (_currentOffset + _rowsPerPage >= _totalRowCount)
            {
                newPos = _currentOffset;
            }
            else
            {
                newPos = _currentOffset + _rowsPerPage;
            }

            loadRangeOfProtocolRows(newPos);
        }

        private void BtnTextOut_Click(object sender, RoutedEventArgs e)
        {
            if (WriteLogfile())
            {
                MessageBox.Show(Application.GetString("ActivityProtocolWrittenIn"));
            }
            else
            {
                MessageBox.Show(Application.GetString("ActivityProtocolWrittenError"));
            }
        }

        private bool WriteLogfile()
        {
            Exception DEx = null;
            // The time down to the second in the name gives each export its own file.
            string myFile = string.Format("protokoll_{0}.log", DateTime.Now.ToString("yyyy-MM-dd HHmmss"));
            string myFullFile = System.IO.Path.Combine(zendeNo.SC.ClientPath, "log", myFile);
            try
            {
                System.IO.FileInfo DFi = new System.IO.FileInfo(myFullFile);
                // If creating the directory fails, the exception is kept in DEx, which skips the
                // writing step and makes the method return false.
                if (DFi.Directory.Exists == false)
                {
                    DFi.Directory.Create();
                }
            }
            catch (Exception ex)
            {
                DEx = ex;
            }
            // Deleting an existing file of the same name is best effort; if deletion fails, the
            // append-mode StreamWriter adds to the old file.
            try
            {
                System.IO.FileInfo DFi = new System.IO.FileInfo(myFullFile);
                if (DFi.Exists == true)
                {
                    DFi.Delete();
                }
            }
            catch (Exception)
            {
            }
            if (DEx == null)
            {
                try
                {
                    // Writes every log entry, not just the filtered rows on screen, newest Id
                    // first, one "date: text" line each.
                    using (System.IO.StreamWriter SWi = new System.IO.StreamWriter(myFullFile, true, Encoding.Default))
                    {
                        using (RichDbContextBase RDBC = RichDbContextProvider.CreateContext())
                        {
                            foreach (RichLog DRLO in RDBC.RichLogs.OrderByDescending(l => l.Id))
                            {
                                SWi.WriteLine(string.Format("{0}: {1}", DRLO.Date, DRLO.Text));
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    DEx = Ex;
                }
            }

            // False if either the directory step or the write step failed; a failed delete does
            // not count.
            if (DEx != null)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A display row copied from a RichLog: its Text, Date and Success flag.
    /// </summary>
    public class ProtokollItem
    {
        public string Beschreibung { get; set; }
        public DateTime Datum { get; set; }
        public bool Erledigt { get; set; }

        public ProtokollItem(RichLog l)
        {
            Beschreibung = l.Text;
            Datum = l.Date;
            Erledigt = l.Success;
        }
    }
}
