/*
 * Implements IUserSettingsProvider as an instance wrapper in which every method forwards its
 * arguments unchanged to the matching static UserSettings method. Callers can therefore depend on
 * the interface rather than the static class.
 */
using LibData.classes.zendeno;

namespace QUANOLIO_RICH.classes.Providers
{
    public class UserSettingsProvider : IUserSettingsProvider
    {
        public void Delete(string name, bool startsWith)
        {
            UserSettings.Delete(name, startsWith);
        }

        /// <summary>
        /// When a caller omits the fallback, the default declared on each read method (false,
        /// default DateTime, 0 or null) is what gets passed on to UserSettings.
        /// </summary>
        public bool ReadBool(string name, bool fallback = false)
        {
            return UserSettings.ReadBool(name, fallback);
        }

        public System.DateTime ReadDateTime(string name, System.DateTime fallback = default)
        {
            return UserSettings.ReadDateTime(name, fallback);
        }

        public int ReadInt(string name, int fallback = 0)
        {
            return UserSettings.ReadInt(name, fallback);
        }

        public string ReadString(string name, string fallback = null)
        {
            return UserSettings.ReadString(name, fallback);
        }

        public void Write(string name, object value)
        {
            UserSettings.Write(name, value);
        }
    }
}
