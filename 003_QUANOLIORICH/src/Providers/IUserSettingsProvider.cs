/*
 * Declares named user settings read as bool, int, string or DateTime, with fallbacks defaulting to
 * false, 0, an empty string and DateTime.MinValue. Write takes any object, and Delete takes a
 * startsWith flag.
 */
using System;

namespace QUANOLIO_RICH.Providers
{
    public interface IUserSettingsProvider
    {
        bool ReadBool(string name, bool fallback = false);
        int ReadInt(string name, int fallback = 0);
        string ReadString(string name, string fallback = "");
        DateTime ReadDateTime(string name, DateTime fallback = new DateTime());
        void Write(string name, object value);
        void Delete(string name, bool startsWith = false);
    }
}
