/*
 * Supplies a user agent string plus login and password values through read-only properties.
 */
namespace RimHttpClient.Dependencies
{
    public interface ISettingsClass
    {
        string UserAgent { get; }
        string Login { get; }
        string Password { get; }
    }
}
