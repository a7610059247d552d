/*
 * Three outcomes of an open-or-save file dialog: Abort, Safe and SafeAndOpen, with Abort as the
 * default value 0.
 */
namespace QUANOLIO_RICH.Windows
{
    public enum OpenOrSaveFileDialogResult
    {
        Abort,
        Safe,
        SafeAndOpen
    }
}
