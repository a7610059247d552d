/*
 * Byte-backed enum listing three authentication modes, numbered 0 to 2 in declaration order.
 */
namespace LibData.classes.tools.models.Config
{
    public enum AuthenticationMode : byte
    {
        FIRST_KNOWN_ACCOUNT,
        ALL_KNOWN_ACCOUNTS,
        ANY_ACCOUNT
    }
}
