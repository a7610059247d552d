/*
 * Modes for IAzureConnector.GetAccessToken, stored in one byte; FIRST_KNOWN_ACCOUNT is 0.
 */
namespace RimHttpClient.Models
{
    public enum AuthenticationMode : byte
    {
        FIRST_KNOWN_ACCOUNT,
        ALL_KNOWN_ACCOUNTS,
        ANY_ACCOUNT
    }
}
