/*
 * Three sort keys for items: Name, Type and Recent, with Name as the default value 0.
 */
namespace QUANOLIO_RICH.ViewModels
{
    public enum SortItemsBy
    {
        Name,
        Type,
        Recent
    }
}
