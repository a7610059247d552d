/*
 * Shows a document's size and its export and update times, formatted once in the constructor and
 * exposed as properties that the XAML binds to through DataContext.
 */
using DevExpress.Xpf.Core;
using System;
using System.Windows;

namespace QUANOLIO_RICH.windows.dialogs
{
  /// <summary>
  /// Interaktionslogik für DocumentInformationsDialog.xaml
  /// </summary>
  public partial class DocumentInformationsDialog : ThemedWindow
  {
    public string DocSize { get; set; }
    public string DocExported { get; set; }
    public string DocUpdated { get; set; }

    /// <summary>
    /// The times are compared as formatted strings, so an update in the same minute as the export,
    /// or no update at all, yields 0.
    /// </summary>
    public int UpdatedVisible => (DocExported != DocUpdated) ? 25 : 0;

    public DocumentInformationsDialog(long size, DateTime exported, DateTime? updated)
    {
      DocSize = Utils.FormatUtils.FormatFilesize(size);
      DocExported = exported.ToString("dd.MM.yyyy HH:mm");
      DocUpdated = (updated ?? exported).ToString("dd.MM.yyyy HH:mm");

      InitializeComponent();
      // The values are already set at this point, so the bindings read them when they are first
      // evaluated.
      DataContext = this;
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
