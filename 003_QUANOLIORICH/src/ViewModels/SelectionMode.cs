/*
 * Three selection modes; CHECKBOX is value 0, so an unset field holds it.
 */
namespace QUANOLIO_RICH.ViewModels
{
    public enum SelectionMode
    {
        CHECKBOX,
        RADIOBUTTON,
        NONE
    }
}
