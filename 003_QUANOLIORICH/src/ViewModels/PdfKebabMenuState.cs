/*
 * Four states of the PDF kebab menu, with Overview as the default value 0.
 */
namespace QUANOLIO_RICH.ViewModels
{
    public enum PdfKebabMenuState
    {
        Overview,
        Search,
        JumpTo,
        Informations
    }
}
