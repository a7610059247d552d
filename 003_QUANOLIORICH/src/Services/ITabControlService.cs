/*
 * Declares tab handling where a tab is identified by a Type plus an optional tag object. Tabs can
 * be opened with a parameter, tested, selected and closed, including by data context. The
 * SelectedTabChanged event reports changes of selection.
 */
using System;

namespace QUANOLIO_RICH.Services
{
    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

    public interface ITabControlService
    {
        void OpenNewTab(Type type, object parameter, object tag);

        bool OpenTabIs(Type type, object tag);
        bool OpenTabIs(Type type);
        bool HasTab(Type type, object tag);

        void CloseTab(Type type, object tag);
        void CloseTab(object dataContext);

        void SelectTab(Type type, object tag);

        Type GetSelectedTabType();
        object GetSelectedTabTag();

        event SelectedTabChangedEventHandler SelectedTabChanged;
    }
}
