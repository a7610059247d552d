/*
 * Three view modes, Dokument, Passwort and Thumbs; Dokument is the default value 0.
 */
namespace QUANOLIO_RICH.ViewModels
{
    public enum DokumentViewMode
    {
        Dokument,
        Passwort,
        Thumbs
    }
}
