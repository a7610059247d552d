// Stand-in for DevExpress.Mvvm.UI (not the maker's code): INavigationService over a
// NavigationFrame — the frame it is attached to, or the first one below the element it is on.
using System;
using System.Linq;
using DevExpress.Xpf.WindowsUI;

namespace DevExpress.Mvvm.UI;

public class FrameNavigationService : ServiceBase, INavigationService
{
    private NavigationFrame Frame
    {
        get
        {
            if (AssociatedObject == null)
                throw new InvalidOperationException("FrameNavigationService is not attached to an element.");
            return AssociatedObject as NavigationFrame
                ?? LayoutTreeHelper.GetVisualChildren(AssociatedObject).OfType<NavigationFrame>().FirstOrDefault()
                ?? throw new InvalidOperationException("FrameNavigationService found no NavigationFrame.");
        }
    }

    public void Navigate(string viewType, object param, object parentViewModel, bool saveToJournal)
        => Frame.Navigate(viewType, param, saveToJournal);

    public void GoBack() => Frame.GoBack();
}
