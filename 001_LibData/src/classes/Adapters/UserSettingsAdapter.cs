/*
 * Instance wrapper over the static UserSettings class: each method passes its arguments unchanged
 * to the same-named static method and returns its result. It keeps no state, so every instance
 * reads and writes the same settings.
 */
using System;

using LibData.classes.zendeno;

namespace LibData.classes.Adapters
{
    public class UserSettingsAdapter : IUserSettingsAdapter
    {
        /// <summary>
        /// Default parameter values are taken from the static type of the call, so a call through
        /// this class uses the defaults written here and a call through the interface uses the
        /// interface's defaults.
        /// </summary>
        public void Delete(string name, bool startsWith = false)
        {
            UserSettings.Delete(name, startsWith);
        }

        public bool ReadBool(string name, bool fallback = false)
        {
            return UserSettings.ReadBool(name, fallback);
        }

        public DateTime ReadDateTime(string name, DateTime fallback = default)
        {
            return UserSettings.ReadDateTime(name, fallback);
        }

        public int ReadInt(string name, int fallback = 0)
        {
            return UserSettings.ReadInt(name, fallback);
        }

        public string? ReadString(string name, string? fallback = null)
        {
            return UserSettings.ReadString(name, fallback);
        }

        public void Write(string name, object value)
        {
            UserSettings.Write(name, value);
        }
    }
}
