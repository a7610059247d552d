/*
 * Contract for user settings stored by name: typed reads take a fallback value, Write takes any
 * object, and Delete has a startsWith flag.
 */
using System;

namespace LibData.classes.Adapters
{
    public interface IUserSettingsAdapter
    {
        public bool ReadBool(string name, bool fallback = false);

        public int ReadInt(string name, int fallback = 0);

        public string? ReadString(string name, string? fallback = null);

        public DateTime ReadDateTime(string name, DateTime fallback = default);

        public void Write(string name, object value);

        public void Delete(string name, bool startsWith = false);
    }
}
