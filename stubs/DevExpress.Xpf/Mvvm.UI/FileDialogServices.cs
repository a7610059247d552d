// Stand-in for DevExpress.Mvvm.UI (not the maker's code): open/save file dialog services over the
// Microsoft.Win32 dialogs.
using System.IO;
using DevExpress.Mvvm;

namespace DevExpress.Mvvm.UI;

internal sealed class DialogFile : IDialogFile
{
    private readonly string fullName;

    public DialogFile(string fullName)
    {
        this.fullName = fullName;
    }

    public string GetFullName() => Path.GetFullPath(fullName);
}

public class OpenFileDialogService : IOpenFileDialogService
{
    public string Filter { get; set; } = string.Empty;

    public int FilterIndex { get; set; } = 1;

    public IDialogFile File { get; private set; }

    public bool ShowDialog()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog { Filter = Filter ?? string.Empty, FilterIndex = FilterIndex };
        bool chosen = dialog.ShowDialog() == true;
        File = chosen ? new DialogFile(dialog.FileName) : null;
        return chosen;
    }
}

public class SaveFileDialogService : ISaveFileDialogService
{
    public string Filter { get; set; } = string.Empty;

    public string DefaultFileName { get; set; } = string.Empty;

    public IDialogFile File { get; private set; }

    public bool ShowDialog()
    {
        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = Filter ?? string.Empty,
            FileName = DefaultFileName ?? string.Empty,
        };
        bool chosen = dialog.ShowDialog() == true;
        File = chosen ? new DialogFile(dialog.FileName) : null;
        return chosen;
    }
}
