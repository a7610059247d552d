/*
 * Lists three item kinds, News, Downloads and NewInformation, as one enum.
 */
namespace LibData
{
    public enum BurgeMenuItemCountChangedItem
    {
        News, Downloads, NewInformation
    }
}
