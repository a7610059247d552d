/*
 * Lists three gender values, MALE, FEMALE and NEUTRAL, with underlying values 0, 1 and 2.
 */
namespace QUANOLIO_RICH.Utils
{
    public enum Gender
    {
        MALE,
        FEMALE,
        NEUTRAL
    }
}
