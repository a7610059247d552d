/*
 * Tree node whose XAML parts show a title, an optional dash and a page number. Setting Tag also
 * updates the page label, while Header and ShowDash read and write the named elements directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUANOLIO_RICH.classes.controls;

public partial class TreeViewItemPage : TreeViewItem
{
    #region Properties and Variables
    public new object Tag
    {
        get { return base.Tag; }
        set
        {
            base.Tag = value;
            // Tags are zero-based pages shown one-based, so 0 shows "1", while -1 or any
            // non-numeric text hides the label. Tag must not be null, because ToString is called
            // on it.
            if (int.TryParse(value.ToString(), out var page) && page > -1)
            {
                Page.Text = (page + 1).ToString();
                Page.Visibility = Visibility.Visible;
            }
            else
                Page.Visibility = Visibility.Collapsed;
        }
    }
    public new object Header { get { return Content.Text; } set { Content.Text = value.ToString(); } }
    public bool ShowDash { get { return Dash.Visibility == Visibility.Visible; } set { Dash.Visibility = value ? Visibility.Visible : Visibility.Collapsed; } }
    #endregion

    #region Constructor and Methods
    public TreeViewItemPage()
    {
        InitializeComponent();
    }
    #endregion
}
