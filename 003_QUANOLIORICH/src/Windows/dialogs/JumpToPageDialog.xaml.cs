/*
 * Asks for a page number between 1 and the given page count and returns it from DisplayDialog, or
 * -1 when the user cancels or closes the window. The OK handler checks the input and keeps the
 * window open until it gets a valid number.
 */
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System.Windows;
using System.Windows.Controls;

namespace QUANOLIO_RICH.windows.dialogs
{
  /// <summary>
  /// Interaktionslogik für JumpToPageDialog.xaml
  /// </summary>
  public partial class JumpToPageDialog : ThemedWindow
  {
    private readonly int PageCount;
    private readonly IStringsProvider strings = App.ServiceProvider.GetRequiredService<IStringsProvider>();
    /// <summary>
    /// This stays -1 unless OK was pressed with a valid page, and it is returned after the modal
    /// loop ends.
    /// </summary>
    private int Result = -1;

    public JumpToPageDialog(int pageCount)
    {
      InitializeComponent();
      PageCount = pageCount;
      TbPageDescription.Text = $"{strings.GetString("DocumentPleaseEnterPageNumber")} (1 – {PageCount}):";
    }

    public int DisplayDialog()
    {
      ShowDialog();
      return Result;
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
      // TryParse overwrites Result even when it fails, leaving 0. For example, with 12 pages, "0",
      // "13" or "abc" all land here and reset Result to -1.
      if (!int.TryParse(TbPage.Text, out Result) || Result < 1 || Result > PageCount)
      {
        Result = -1;
        DXMessageBox.Show($"{strings.GetString("DocumentPleaseEnterValidPageNumber")} (1 – {PageCount}):");
      }
      else
      {
        // The window closes only on valid input, so Result then holds the page.
        Close();
      }
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void TbPage_Loaded(object sender, RoutedEventArgs e)
    {
      ((TextBox)sender).Focus();
    }
  }
}
