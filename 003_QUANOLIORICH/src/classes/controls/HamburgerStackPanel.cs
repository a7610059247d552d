/*
 * A StackPanel that the DevExpress hamburger menu can host as an item: it sits in the top
 * placement, is hidden in compact mode, and uses itself as its visual.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.WindowsUI;

namespace QUANOLIO_RICH.classes.controls;

public class HamburgerStackPanel : StackPanel, IHamburgerMenuItem
{
    #region Properties
    public HamburgerMenuItemPlacement Placement => HamburgerMenuItemPlacement.Top;
    public HamburgerItemCompactModeVisibility CompactModeVisibility => HamburgerItemCompactModeVisibility.Hidden;
    public UIElement Visual => this;
    #endregion
}
