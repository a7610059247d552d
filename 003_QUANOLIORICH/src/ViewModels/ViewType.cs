/*
 * Two values, DELETE and ADD; DELETE is 0 and so is the default.
 */
namespace QUANOLIO_RICH.ViewModels
{
    public enum ViewType
    {
        DELETE,
        ADD
    }
}
