/*
 * Implements IStringsProvider by passing each key, and any placeholder and substitution arguments,
 * straight to the static method of the same name on Application. It adds no caching, defaults or
 * conversion of its own, so results and failures are whatever Application returns or throws.
 * Callers can therefore depend on the interface instead of the static calls.
 */
using System.Collections.Generic;

namespace QUANOLIO_RICH.classes.Providers
{
    public class StringsProvider : IStringsProvider
    {
        public bool GetBool(string key)
        {
            return Application.GetBool(key);
        }

        public int GetInt(string key)
        {
            return Application.GetInt(key);
        }

        public bool GetRimBool(string key)
        {
            return Application.GetRimBool(key);
        }

        public int GetRimInt(string key)
        {
            return Application.GetRimInt(key);
        }

        public string GetRimString(string key)
        {
            return Application.GetRimString(key);
        }

        public string GetString(string key)
        {
            return Application.GetString(key);
        }

        public string GetString(string key, string placeholder, string substitution)
        {
            return Application.GetString(key, placeholder, substitution);
        }

        public string GetString(string key, Dictionary<string, string> substitutions)
        {
            return Application.GetString(key, substitutions);
        }
    }
}
