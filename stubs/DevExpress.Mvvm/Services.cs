// Stand-in for DevExpress.Mvvm (not the maker's code): the service contracts the view models use
// (dispatcher, navigation, parameter passing, file dialogs). The WPF implementations live in the
// DevExpress.Xpf stand-in.
using System;
using System.Threading.Tasks;

namespace DevExpress.Mvvm;

public interface IDispatcherService
{
    /// <summary>Queues the action on the UI thread; the task ends when it has run.</summary>
    Task BeginInvoke(Action action);

    /// <summary>Runs the action on the UI thread and waits for it.</summary>
    void Invoke(Action action);
}

public interface INavigationService
{
    /// <summary>Shows the view whose type has the simple name <paramref name="viewType"/>.</summary>
    void Navigate(string viewType, object param, object parentViewModel, bool saveToJournal);

    /// <summary>Returns to the previously shown view, if any.</summary>
    void GoBack();
}

public static class NavigationServiceExtensions
{
    public static void Navigate(this INavigationService service, string viewType, object param, object parentViewModel)
        => service.Navigate(viewType, param, parentViewModel, true);
}

/// <summary>A view model that takes the navigation parameter.</summary>
public interface ISupportParameter
{
    object Parameter { get; set; }
}

/// <summary>The file a file dialog returned.</summary>
public interface IDialogFile
{
    string GetFullName();
}

public interface IOpenFileDialogService
{
    /// <summary>Label|pattern pairs, as Microsoft.Win32 file dialogs take them.</summary>
    string Filter { get; set; }

    /// <summary>1-based index of the preselected filter.</summary>
    int FilterIndex { get; set; }

    /// <summary>Shows the dialog; true when a file was chosen.</summary>
    bool ShowDialog();

    /// <summary>The chosen file, or null.</summary>
    IDialogFile File { get; }
}

public interface ISaveFileDialogService
{
    string Filter { get; set; }

    string DefaultFileName { get; set; }

    bool ShowDialog();

    IDialogFile File { get; }
}
