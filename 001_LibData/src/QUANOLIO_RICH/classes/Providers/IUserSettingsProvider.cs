/*
 * Abstracts named user settings storage: typed reads that return a caller-supplied fallback,
 * untyped object writes, and deletion by name with a startsWith flag.
 */
using System;

namespace QUANOLIO_RICH.classes.Providers
{
    public interface IUserSettingsProvider
    {
        bool ReadBool(string name, bool fallback = false);
        int ReadInt(string name, int fallback = 0);
        string ReadString(string name, string fallback = null);
        DateTime ReadDateTime(string name, DateTime fallback = default);
        void Write(string name, object value);
        void Delete(string name, bool startsWith);
    }
}
