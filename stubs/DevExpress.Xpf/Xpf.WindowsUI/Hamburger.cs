// Stand-in for DevExpress.Xpf.WindowsUI (not the maker's code): the hamburger-menu item contract
// the project's HamburgerStackPanel implements.
using System.Windows;

namespace DevExpress.Xpf.WindowsUI;

public enum HamburgerMenuItemPlacement
{
    Top,
}

public enum HamburgerItemCompactModeVisibility
{
    Hidden,
}

public interface IHamburgerMenuItem
{
    HamburgerMenuItemPlacement Placement { get; }

    HamburgerItemCompactModeVisibility CompactModeVisibility { get; }

    UIElement Visual { get; }
}
