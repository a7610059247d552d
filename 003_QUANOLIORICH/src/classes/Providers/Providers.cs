/*
 * Declares two lookup abstractions. One reads RichSetting values as a bool or a string. The other
 * reads keyed strings, bools and ints, with overloads that substitute one placeholder or a
 * dictionary of them.
 */
using LibData.Data.Settings;
using System.Collections.Generic;

namespace QUANOLIO_RICH.classes.Providers
{
    public interface ISettingsManagerProvider
    {
        bool GetBoolean(RichSetting key);
        string GetValue(RichSetting key);
    }
    public interface IStringsProvider
    {
        string GetString(string key);
        string GetString(string key, string placeholder, string substitution);
        string GetString(string key, Dictionary<string, string> substitutions);
        bool GetBool(string key);
        int GetInt(string key);
        string GetRimString(string key);
        int GetRimInt(string key);
        bool GetRimBool(string key);
    }
}
